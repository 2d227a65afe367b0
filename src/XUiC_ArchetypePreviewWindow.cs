/*
 * Renders a character preview into a UI texture through an ArchetypePreviewUtility and lets the
 * user pan, orbit and zoom it. Init wires the buttons, binds the render texture and hides the
 * render rig until OnOpen activates it. Update regenerates the preview whenever the current
 * profile name changes, and it keeps reapplying the saved zoom. Dragging, scrolling and the
 * look-at helpers store the camera and light poses in the last* fields. UpdateSelectedArchetype
 * restores those poses after it regenerates the group's selected archetype or profile.
 */
using UnityEngine;

public class XUiC_ArchetypePreviewWindow : XUiController {
	/// <summary>
	/// Init also assigns the backing field, so a value set before Init is overwritten there.
	/// </summary>
	public XUiC_ArchetypesWindowGroup ArchetypeWindowGroup {
		get { return archetypeWindowGroup; }
		set { archetypeWindowGroup = value; }
	}

	public override void Init () {
		base.Init();
		texturePreview = (XUiV_Texture)GetChildById("playerPreview").ViewComponent;
		texturePreview.UpdateData();

		clothesToggle = GetChildById("clothesToggle");
		if (clothesToggle != null) {
			clothesToggle.OnPress += ClothesToggle_OnPress;
		}
		XUiController reloadButton = GetChildById("reloadData");
		if (reloadButton != null) {
			reloadButton.OnPress += ReloadData_OnPress;
		}
		
		// Can be null if the group controller is another type; ResetPreview, UpdateSelectedArchetype
		// and the clothes and reload buttons check for that before regenerating.
		archetypeWindowGroup = windowGroup.Controller as XUiC_ArchetypesWindowGroup;
		// The utility is sized to match the texture view, and its render texture becomes the
		// view's image.
		archetypePreview = new ArchetypePreviewUtility(texturePreview.Size);
		texturePreview.Texture = archetypePreview.RenderTexture;
		originalOrthoSize = archetypePreview.RenderCamera.orthographicSize;
		archetypePreview.RenderTextureSystem.ParentGO.SetActive(false);
	}

	private void ReloadData_OnPress(XUiController _sender, OnPressEventArgs _e) {
		if (!(archetypeWindowGroup is null)) {
			archetypeWindowGroup.ReloadData();
		}
	}

	public void ResetPreview() {
		if (!(archetypeWindowGroup is null)) {
			// Captures the camera and light poses before regeneration so that
			// UpdateSelectedArchetype can restore the user's view afterwards.
			lastPosition = archetypePreview.RenderCamera.transform.localPosition;
			lastRotation = archetypePreview.RenderCamera.transform.localRotation;
			lastLightPosition = archetypePreview.RenderTextureSystem.LightGO.transform.localPosition;
			lastLightRotation = archetypePreview.RenderTextureSystem.LightGO.transform.localRotation;
			
			lastOrthoSize = archetypePreview.RenderCamera.orthographicSize;
			// Clamps to the same 0.1 to 1.0 range that scrolling allows; for example, a size of
			// 1.4 becomes 1.0.
			lastOrthoSize = Mathf.Max(lastOrthoSize, 0.1F);
			lastOrthoSize = Mathf.Min(lastOrthoSize, 1.0F);
			
			UpdateSelectedArchetype();
		}
	}


	private void ClothesToggle_OnPress(XUiController _sender, OnPressEventArgs _e) {
		if (!(archetypePreview is null) && !(archetypeWindowGroup is null)) {
			// Flips the clothing flag, then rebuilds from whichever source the group currently has
			// selected.
			archetypePreview.ShowClothing = !archetypePreview.ShowClothing;
			GeneratePreviewArchetypeOrProfile();
		}
	}

	public override void Update (float _dt) {
		base.Update(_dt);
		
		// Profiles are compared by name. OnOpen already records the current name, so the first
		// Update after opening does not generate the preview a second time.
		var currentProfile = ProfileSDF.CurrentProfileName();
		if (currentProfile != lastProfile) {
			// After each generation the view is rebound to the utility's current RenderTexture.
			archetypePreview.GeneratePreview(currentProfile);
			texturePreview.Texture = archetypePreview.RenderTexture;
			lastProfile = currentProfile;
		}

		// A zero lastOrthoSize means no zoom is saved, and OnClose resets it to zero; otherwise
		// the saved zoom is forced back onto the camera every frame.
		if (lastOrthoSize != 0 && archetypePreview.RenderCamera.orthographicSize != lastOrthoSize) {
			archetypePreview.RenderCamera.orthographicSize = lastOrthoSize;
		}
	}

	protected override void OnDragged(OnDragEventArgs _e) {
		base.OnDragged(_e);
		var deltaX = _e.MousePositionDelta.x;
		var deltaY = _e.MousePositionDelta.y;
		
		// Drag input has no effect until the utility has a RotateTable.
		if (archetypePreview.RotateTable != null) {
			if (xui.playerUI.uiCamera.GetMouseButton(UICamera.MouseButton.LeftButton)) {
				// Dragging with the left button pans the camera against the drag direction; for
				// example, a delta of (100, 0) moves it 0.1 along local x in the negative
				// direction.
				archetypePreview.RenderCamera.transform.localPosition -= new Vector3(deltaX * 0.001f, deltaY * 0.001f, 0);
			}
			if (xui.playerUI.uiCamera.GetMouseButton(UICamera.MouseButton.RightButton)) {
				// Dragging with the right button orbits the camera and the light together by
				// deltaX degrees around targetPosition about world up, so the lighting keeps the
				// same angle to the view.
				archetypePreview.RenderCamera.transform.RotateAround(archetypePreview.targetPosition, Vector3.up, deltaX);
				archetypePreview.RenderTextureSystem.LightGO.transform.RotateAround(archetypePreview.targetPosition, Vector3.up, deltaX);
			}
			
			// Saves the new pose so that a later regeneration restores it.
			lastPosition = archetypePreview.RenderCamera.transform.localPosition;
			lastRotation = archetypePreview.RenderCamera.transform.localRotation;
			lastLightPosition = archetypePreview.RenderTextureSystem.LightGO.transform.localPosition;
			lastLightRotation = archetypePreview.RenderTextureSystem.LightGO.transform.localRotation;
		}
	}

	/// <summary>
	/// Aims at the Head bone, zooms in to 0.3 and saves the resulting pose.
	/// </summary>
	private void lookAtHead() {
		var boneTransform = archetypePreview.TargetTransform.FindInChilds("Head");
		archetypePreview.RenderCamera.transform.LookAt(boneTransform);
		archetypePreview.RenderCamera.orthographicSize = 0.3F;
		lastPosition = archetypePreview.RenderCamera.transform.localPosition;
		lastRotation = archetypePreview.RenderCamera.transform.localRotation;
		lastLightPosition = archetypePreview.RenderTextureSystem.LightGO.transform.localPosition;
		lastLightRotation = archetypePreview.RenderTextureSystem.LightGO.transform.localRotation;
	}

	/// <summary>
	/// Aims at the Hips bone and widens to 1.0 to frame the whole body.
	/// </summary>
	private void lookAtFull() {
		var boneTransform = archetypePreview.TargetTransform.FindInChilds("Hips");
		archetypePreview.RenderCamera.transform.LookAt(boneTransform);
		archetypePreview.RenderCamera.orthographicSize = 1.0F;
		lastPosition = archetypePreview.RenderCamera.transform.localPosition;
		lastRotation = archetypePreview.RenderCamera.transform.localRotation;
		lastLightPosition = archetypePreview.RenderTextureSystem.LightGO.transform.localPosition;
		lastLightRotation = archetypePreview.RenderTextureSystem.LightGO.transform.localRotation;
	}

	protected override void OnScrolled(OnScrollEventArgs _e) {
		base.OnScrolled(_e);
		// Scrolling down (a negative delta) widens the view by 0.05 and scrolling up narrows it.
		// The result is clamped, so 0.12 minus 0.05 gives 0.07, which becomes 0.1.
		archetypePreview.RenderCamera.orthographicSize += _e.Delta < 0.0f ? 0.05F : -0.05F;
		
		archetypePreview.RenderCamera.orthographicSize = Mathf.Max(archetypePreview.RenderCamera.orthographicSize, 0.1F);
		archetypePreview.RenderCamera.orthographicSize = Mathf.Min(archetypePreview.RenderCamera.orthographicSize, 1.0F);

		// Update enforces this saved size from the next frame onward.
		lastOrthoSize = archetypePreview.RenderCamera.orthographicSize;
	}

	/// <summary>
	/// Sets one humanoid DNA value and marks the shape dirty so UMA rebuilds the avatar's shape.
	/// </summary>
	public void UpdateDna(int index, float value) {
		archetypePreview.umaDynamicAvatar.umaData.GetDna<UMA.UMADnaHumanoid>().SetValue(index, value);
		archetypePreview.umaDynamicAvatar.umaData.isShapeDirty = true;
		archetypePreview.umaDynamicAvatar.umaData.Dirty();
	}

	/// <summary>
	/// Callers check beforehand that archetypeWindowGroup is non-null. IsPlayerProfile picks
	/// whether the profile or the archetype is rendered.
	/// </summary>
	private void GeneratePreviewArchetypeOrProfile() {
		if (!archetypeWindowGroup.IsPlayerProfile) {
			archetypePreview.GeneratePreview(archetypeWindowGroup.archetype);
		} else {
			archetypePreview.GeneratePreview(archetypeWindowGroup.playerProfile);
		}
	}
	
	public void UpdateSelectedArchetype() {
		// This check matches archetypeWindowGroup being non-null, since Init derives that field
		// from the same controller.
		if (!(windowGroup.Controller is XUiC_ArchetypesWindowGroup)) {
			return;
		}

		GeneratePreviewArchetypeOrProfile();
		// Restores the saved zoom and the camera and light poses over the freshly generated
		// preview.
		archetypePreview.RenderCamera.orthographicSize = lastOrthoSize;
		archetypePreview.RenderCamera.transform.localPosition = lastPosition;
		archetypePreview.RenderCamera.transform.localRotation = lastRotation;
		archetypePreview.RenderTextureSystem.LightGO.transform.localPosition = lastLightPosition;
		archetypePreview.RenderTextureSystem.LightGO.transform.localRotation = lastLightRotation;
	}

	public override void OnOpen() {
		base.OnOpen();
		// The utility is initialized, the preview is generated for the current profile and the
		// texture is bound, and only then is the rig shown.
		archetypePreview.init();
		lastProfile = ProfileSDF.CurrentProfileName();
		archetypePreview.GeneratePreview(lastProfile);
		texturePreview.Texture = archetypePreview.RenderTexture;
		archetypePreview.RenderTextureSystem.ParentGO.SetActive(true);
	}

	public override void OnClose() {
		base.OnClose();
		archetypePreview.Cleanup();
		archetypePreview.RenderTextureSystem.ParentGO.SetActive(false);
		// Resets the zoom to the "none saved" value, so Update stops enforcing a size until a
		// scroll or ResetPreview stores a new one.
		lastOrthoSize = 0;
	}

	public override void Cleanup() {
		base.Cleanup();
		// archetypePreview is created only in Init, so this check covers Cleanup running without a
		// prior Init.
		if (!(archetypePreview is null)) {
			archetypePreview.Cleanup();
		}
	}

	public override bool AlwaysUpdate() {
		// Keeps Update, with its profile polling and zoom enforcement, running whenever the group
		// is showing.
		return windowGroup.isShowing;
	}

	private XUiV_Texture texturePreview;
	private XUiController clothesToggle;
	public ArchetypePreviewUtility archetypePreview;
	private XUiC_ArchetypesWindowGroup archetypeWindowGroup;

	private bool isPreviewDirty;

	private string lastProfile;

	//Stable transform
	private float originalOrthoSize;
	private Vector3 originalRotation;

	//User transform
	private float lastOrthoSize;
	private Vector3 lastPosition;
	private Quaternion lastRotation;
	private Vector3 lastLightPosition;
	private Quaternion lastLightRotation;
}
