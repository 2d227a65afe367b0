using UMA;
using UnityEngine;

// Previews a character off screen: the avatar of an archetype or a player profile stands on a turntable in
// a render texture rig, seen by an orthographic camera and lit by a light that orbit its middle.
public class ArchetypePreviewUtility
{
	public RenderTextureSystem RenderTextureSystem;

	public Camera RenderCamera;

	public RenderTexture RenderTexture;

	public Transform RotateTable;

	public Transform TargetTransform;

	public UMADynamicAvatar umaDynamicAvatar;

	// The avatar's middle, which the camera looks at and orbits.
	public Vector3 targetPosition = new Vector3(0f, 0.9f, 0f);

	// Clothing is the archetype's preview parts, worn over its base parts.
	public bool ShowClothing = true;

	public ArchetypePreviewUtility(Vector2i _size)
	{
		this.RenderTextureSystem = new RenderTextureSystem("ArchetypePreview", _size);
		this.RenderCamera = this.RenderTextureSystem.CameraGO.GetComponent<Camera>();
		this.RenderTexture = this.RenderTextureSystem.RenderTexture;
		this.RotateTable = new GameObject("RotateTable").transform;
		this.RotateTable.SetParent(this.RenderTextureSystem.ParentGO.transform, false);
		this.init();
	}

	// Puts the camera 3 m in front of the avatar with the whole body in view, and the light above and to the
	// side of the camera.
	public void init()
	{
		this.RenderCamera.orthographicSize = 1f;
		this.RenderCamera.transform.localPosition = new Vector3(0f, 0.9f, 3f);
		this.RenderCamera.transform.localRotation = Quaternion.LookRotation(this.targetPosition - this.RenderCamera.transform.localPosition);
		this.RenderTextureSystem.LightGO.transform.localPosition = new Vector3(1f, 2f, 2f);
		this.RenderTextureSystem.LightGO.transform.localRotation = Quaternion.LookRotation(this.targetPosition - this.RenderTextureSystem.LightGO.transform.localPosition);
		this.RotateTable.localRotation = Quaternion.identity;
	}

	// The saved profile of that name, or the local player's profile when there is none.
	public void GeneratePreview(string _profileName)
	{
		this.GeneratePreview(ProfileSDF.GetProfile(_profileName) ?? PlayerProfile.LoadLocalProfile());
	}

	public void GeneratePreview(PlayerProfile _profile)
	{
		this.build(Archetypes.Instance.GetArchetype(_profile.Archetype), _profile);
	}

	public void GeneratePreview(Archetype _archetype)
	{
		this.build(_archetype, null);
	}

	// Fills the avatar's recipe from the archetype (and the profile's looks where it can be customised); the
	// scene's generator builds it on its next update.
	private void build(Archetype _archetype, PlayerProfile _profile)
	{
		if (this.umaDynamicAvatar == null)
		{
			GameObject go = new GameObject("PreviewAvatar");
			go.transform.SetParent(this.RotateTable, false);
			this.umaDynamicAvatar = go.AddComponent<UMADynamicAvatar>();
			this.umaDynamicAvatar.Initialize();
			this.umaDynamicAvatar.umaGenerator = UMAGenerator.Instance;
			this.umaDynamicAvatar.umaData.umaGenerator = UMAGenerator.Instance;
			this.TargetTransform = go.transform;
		}
		UMAData umaData = this.umaDynamicAvatar.umaData;
		umaData.umaRecipe.SetRace(RaceLibrary.Instance.GetRace(_archetype.IsMale ? "HumanMale" : "HumanFemale"));
		Archetypes.BuildUMA(_archetype, umaData, SlotLibrary.Instance, OverlayLibrary.Instance, null, "", false, false, Color.white, Color.white, Color.white, _profile);
		if (!this.ShowClothing)
		{
			return;
		}
		// The base parts fill the places the clothing leaves free, unless a piece of clothing masks them.
		SlotData[] body = umaData.umaRecipe.slotDataList;
		Archetypes.BuildUMA(_archetype, umaData, SlotLibrary.Instance, OverlayLibrary.Instance, null, "", true, false, Color.white, Color.white, Color.white, _profile);
		SlotData[] slots = umaData.umaRecipe.slotDataList;
		foreach (UMASlot part in _archetype.PreviewSlots)
		{
			foreach (UMASlot.Mask mask in part.Masks)
			{
				if (mask.Index < body.Length)
				{
					body[mask.Index] = null;
				}
			}
		}
		for (int i = 0; i < slots.Length; i++)
		{
			if (slots[i] == null)
			{
				slots[i] = body[i];
			}
		}
	}

	// Removes the avatar; the rig stays for the next preview.
	public void Cleanup()
	{
		if (this.umaDynamicAvatar != null)
		{
			Object.Destroy(this.umaDynamicAvatar.gameObject);
		}
		this.umaDynamicAvatar = null;
		this.TargetTransform = null;
	}
}
