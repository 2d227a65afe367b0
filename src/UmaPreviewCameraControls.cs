/*
 * Drag-rotates a preview model about its vertical axis while the left button is held over it, and
 * scrolls the background texture along with it.
 */
using UnityEngine;

public class UmaPreviewCameraControls : MonoBehaviour
{
	public void Update()
	{
		this.isLeftMouseDown = (Input.GetMouseButton(0) && this.isMouseOver);
		if (!this.isLeftMouseDown)
		{
			// While not dragging, the anchor follows the cursor, so a new drag starts with zero
			// movement.
			this.mousePositionStart = Input.mousePosition;
		}
		if (this.isLeftMouseDown)
		{
			Vector3 mousePosition = Input.mousePosition;
			// Per-frame movement is clamped to ±20; for example, a 50-pixel move left gives x =
			// 20.
			Vector3 mousePositionDiff = new Vector3(Mathf.Clamp(this.mousePositionStart.x - mousePosition.x, -20f, 20f), Mathf.Clamp(mousePosition.y - this.mousePositionStart.y, -20f, 20f), 0f);
			this.mirrorBackground.uvRect = new Rect(this.mirrorBackground.uvRect.x - mousePositionDiff.x * 0.005f, this.mirrorBackground.uvRect.y, this.mirrorBackground.uvRect.width, this.mirrorBackground.uvRect.height);
			this.previewBase.localRotation = Quaternion.AngleAxis((this.previewBase.localRotation.eulerAngles.y + mousePositionDiff.x) % 360f, Vector3.up);
			this.mousePositionStart = Input.mousePosition;
		}
	}

	public void OnHover(bool isOver)
	{
		this.isMouseOver = isOver;
	}

	public void OnPress(bool isDown)
	{
		// Releasing the press clears the hover flag, so dragging stops until a new hover event
		// arrives.
		if (!isDown && this.isMouseOver)
		{
			this.isMouseOver = false;
		}
	}

	private Vector3 mousePositionStart = Vector3.zero;

	public Transform previewBase;

	public UITexture mirrorBackground;

	private bool isLeftMouseDown;

	private bool isRightMouseDown;

	private bool isMouseOver;
}
