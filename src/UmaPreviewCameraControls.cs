using UnityEngine;

// Token: 0x020005A6 RID: 1446
public class UmaPreviewCameraControls : MonoBehaviour
{
	// Token: 0x06002AEA RID: 10986 RVA: 0x0011D620 File Offset: 0x0011B820
	public void Update()
	{
		// Dragging counts only while the left button is held and the pointer is over the preview.
		this.isLeftMouseDown = (Input.GetMouseButton(0) && this.isMouseOver);
		if (!this.isLeftMouseDown)
		{
			// While not dragging, the start point follows the pointer, so a new drag begins with
			// zero movement.
			this.mousePositionStart = Input.mousePosition;
		}
		if (this.isLeftMouseDown)
		{
			Vector3 mousePosition = Input.mousePosition;
			// Start minus current, so dragging left gives positive x; each axis is clamped to ±20
			// per frame.
			Vector3 mousePositionDiff = new Vector3(Mathf.Clamp(this.mousePositionStart.x - mousePosition.x, -20f, 20f), Mathf.Clamp(mousePosition.y - this.mousePositionStart.y, -20f, 20f), 0f);
			// A full 20-unit step scrolls the backdrop by 0.1 in UV.
			this.mirrorBackground.uvRect = new Rect(this.mirrorBackground.uvRect.x - mousePositionDiff.x * 0.005f, this.mirrorBackground.uvRect.y, this.mirrorBackground.uvRect.width, this.mirrorBackground.uvRect.height);
			// Yaw turns by the same amount in degrees, wrapped below 360.
			this.previewBase.localRotation = Quaternion.AngleAxis((this.previewBase.localRotation.eulerAngles.y + mousePositionDiff.x) % 360f, Vector3.up);
			this.mousePositionStart = Input.mousePosition;
		}
	}

	// Token: 0x06002AEB RID: 10987 RVA: 0x0011D74A File Offset: 0x0011B94A
	public void OnHover(bool isOver)
	{
		this.isMouseOver = isOver;
	}

	// Token: 0x06002AEC RID: 10988 RVA: 0x0011D754 File Offset: 0x0011B954
	public void OnPress(bool isDown)
	{
		// Releasing clears hover, so dragging stops until the next hover event.
		if (!isDown && this.isMouseOver)
		{
			this.isMouseOver = false;
		}
	}

	// Token: 0x04002B06 RID: 11014
	private Vector3 mousePositionStart = Vector3.zero;

	// Token: 0x04002B07 RID: 11015
	public Transform previewBase;

	// Token: 0x04002B08 RID: 11016
	public UITexture mirrorBackground;

	// Token: 0x04002B09 RID: 11017
	private bool isLeftMouseDown;

	// Token: 0x04002B0A RID: 11018
	private bool isRightMouseDown;

	// Token: 0x04002B0B RID: 11019
	private bool isMouseOver;
}
