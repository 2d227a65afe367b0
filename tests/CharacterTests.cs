using System;
using System.Collections.Generic;
using System.IO;
using UMA;
using UnityEngine;
using Xunit;

// The character screens: the archetype preview opened through the player UI built from
// Data/Config/XUi/windows.xml, the character creator, the preview helpers and the small engine scripts.
public class CharacterTests : IDisposable
{
	private readonly List<GameObject> objects = new List<GameObject>();

	private LocalPlayerUI playerUI;

	private XUiC_ArchetypesWindowGroup group;

	private XUiC_ArchetypePreviewWindow preview;

	public CharacterTests()
	{
		TestEnvironment.UseRepoData();
		Archetypes.Instance = null;
		Archetypes.AltHairSlots.Clear();
		ArchetypesFromXml.Load(new XmlFile("archetypes"), Archetype.ArchetypeBundle.None);
		// An empty name selects no profile; Dispose sets it back the same way, since it is static.
		ProfileSDF.SetSelectedProfile("");
		GameObject scene = new GameObject("UMA", typeof(UMAGenerator), typeof(SlotLibrary), typeof(OverlayLibrary), typeof(RaceLibrary));
		// Hair and beard slots the creator steps through; a name left out of this list, such as
		// the one after male_mohawk, clears the slot.
		foreach (string slot in new[] { "male_base_hair", "male_mohawk", "male_shaggy_beard", "female_base_hair" })
		{
			scene.GetComponent<SlotLibrary>().slotElementList.Add(new SlotDataAsset(slot, slot));
		}
		objects.Add(scene);
		// Each palette is a texture one pixel high with one swatch per pixel; swatch 1 of the hair
		// colours is red.
		Resources.assets["Textures/UI/skinColors"] = palette(new Color(0.9f, 0.8f, 0.7f, 1f), new Color(0.5f, 0.3f, 0.2f, 1f));
		Resources.assets["Textures/UI/hairColors"] = palette(Color.black, Color.red);
		Resources.assets["Textures/UI/eyeColors"] = palette(Color.blue, Color.green);
	}

	public void Dispose()
	{
		foreach (GameObject go in objects)
		{
			UnityEngine.Object.DestroyImmediate(go);
		}
		// Input is static: all three mouse buttons and the position are cleared for the next test.
		Input.mouseButtons = new bool[3];
		Input.mousePosition = Vector3.zero;
		ProfileSDF.SetSelectedProfile("");
		UMACustomization.currentPlayerProfile = null;
	}

	private static Texture2D palette(params Color[] _colors)
	{
		Texture2D texture = new Texture2D(_colors.Length, 1);
		for (int i = 0; i < _colors.Length; i++)
		{
			texture.SetPixel(i, 0, _colors[i]);
		}
		return texture;
	}

	private GameObject add(string _name, params Type[] _components)
	{
		GameObject go = new GameObject(_name, _components);
		objects.Add(go);
		return go;
	}

	private void openPreview()
	{
		playerUI = add("LocalPlayerUI").AddComponent<LocalPlayerUI>();
		// One frame for the player UI to start before its window manager is used; two more after
		// opening let the avatar build.
		EngineLoop.RunFrame();
		playerUI.windowManager.Open("archetypes", true);
		group = (XUiC_ArchetypesWindowGroup)playerUI.xui.FindWindowGroupByName("archetypes");
		preview = group.GetChildByType<XUiC_ArchetypePreviewWindow>();
		EngineLoop.RunFrames(2);
	}

	private UMAData previewAvatar
	{
		get { return preview.archetypePreview.umaDynamicAvatar.umaData; }
	}

	private static string slotName(UMAData _umaData, int _index)
	{
		SlotData slot = _umaData.umaRecipe.slotDataList[_index];
		return slot != null ? slot.slotName : null;
	}

	[Fact]
	public void PreviewShowsTheProfileThenTheSelectedArchetypeWithOrWithoutClothesAndCleansUpOnClose()
	{
		openPreview();
		Assert.True(preview.archetypePreview.RenderTextureSystem.ParentGO.activeSelf);
		Assert.Same(preview.archetypePreview.RenderTexture, ((XUiV_Texture)group.GetChildById("playerPreview").ViewComponent).Texture);
		Assert.Equal("HumanMale", previewAvatar.umaRecipe.raceData.raceName);
		Assert.Equal("male_head", slotName(previewAvatar, 0));
		Assert.Equal("male_shirt", slotName(previewAvatar, 11));
		Assert.False(previewAvatar.dirty);

		group.SelectArchetype("BaseFemale");
		// Choosing an archetype stops the preview showing the profile.
		Assert.False(group.IsPlayerProfile);
		Assert.Equal("HumanFemale", previewAvatar.umaRecipe.raceData.raceName);
		Assert.Equal("female_shirt", slotName(previewAvatar, 11));
		// 0.45 is BaseFemale's height; BaseMale's is 0.55, as the reload check below shows.
		Assert.Equal(0.45f, previewAvatar.GetDna<UMADnaHumanoid>().height);

		// An unknown name keeps the selection.
		group.SelectArchetype("NoSuchArchetype");
		Assert.Equal("BaseFemale", group.archetype.Name);
		Assert.Equal("HumanFemale", previewAvatar.umaRecipe.raceData.raceName);

		// The toggle takes the shirt in slot 11 off and leaves the head.
		group.GetChildById("clothesToggle").Pressed(0);
		Assert.Null(slotName(previewAvatar, 11));
		Assert.Equal("female_head", slotName(previewAvatar, 0));
		group.GetChildById("clothesToggle").Pressed(0);
		Assert.Equal("female_shirt", slotName(previewAvatar, 11));

		GameObject avatar = preview.archetypePreview.umaDynamicAvatar.gameObject;
		playerUI.windowManager.Close("archetypes");
		EngineLoop.RunFrame();
		// == rather than Assert.Null: a destroyed UnityEngine.Object equals null only through its
		// overloaded operator.
		Assert.True(avatar == null);
		Assert.Null(preview.archetypePreview.umaDynamicAvatar);
		Assert.False(preview.archetypePreview.RenderTextureSystem.ParentGO.activeSelf);

		// The editor's group is the same preview under its own controller.
		playerUI.windowManager.Open("archetypeEditor", true);
		EngineLoop.RunFrame();
		XUiC_ArchetypePreviewWindow editor = playerUI.xui.FindWindowGroupByName("archetypeEditor").GetChildByType<XUiC_ArchetypePreviewWindow>();
		Assert.Equal("XUiC_ArchetypeEditorPreviewWindow", editor.GetType().Name);
		Assert.Equal("male_head", slotName(editor.archetypePreview.umaDynamicAvatar.umaData, 0));
	}

	[Fact]
	public void PreviewInAGroupOfAnotherKindKeepsTheProfileOnClothesAndReload()
	{
		// A window group named preview that is not an archetypes group; dataPath becomes the Data
		// folder two levels above XUi, e.g. game.../Data for game.../Data/Config/XUi.
		string xui = Path.Combine(TestEnvironment.Scratch, "game" + Guid.NewGuid().ToString("N"), "Data", "Config", "XUi");
		Directory.CreateDirectory(xui);
		File.WriteAllText(Path.Combine(xui, "windows.xml"), "<windows><window_group name=\"preview\"><window name=\"archetypePreview\" controller=\"ArchetypePreviewWindow\">"
			+ "<texture name=\"playerPreview\" size=\"512,768\"/><button name=\"clothesToggle\"/><button name=\"reloadData\"/></window></window_group></windows>");
		Application.dataPath = Path.GetDirectoryName(Path.GetDirectoryName(xui));
		playerUI = add("LocalPlayerUI").AddComponent<LocalPlayerUI>();
		EngineLoop.RunFrame();
		playerUI.windowManager.Open("preview", true);
		XUiController window = playerUI.xui.FindWindowGroupByName("preview");
		window.GetChildById("clothesToggle").Pressed(0);
		window.GetChildById("reloadData").Pressed(0);
		// In this group the shirt is still on after both buttons, as the profile has it.
		Assert.Equal("male_shirt", slotName(window.GetChildByType<XUiC_ArchetypePreviewWindow>().archetypePreview.umaDynamicAvatar.umaData, 11));
	}

	[Fact]
	public void PreviewTurnsPansAndZoomsWithinLimitsAndKeepsThePoseOnReload()
	{
		openPreview();
		group.SelectArchetype("BaseMale");
		Camera camera = preview.archetypePreview.RenderCamera;
		Transform light = preview.archetypePreview.RenderTextureSystem.LightGO.transform;
		Assert.Equal(1f, camera.orthographicSize);

		// The right button orbits camera and light around the avatar's middle by one degree a pixel.
		Input.mouseButtons[1] = true;
		preview.Dragged(new Vector2(90f, 0f));
		Input.mouseButtons[1] = false;
		Assert.Equal(3f, camera.transform.localPosition.x, 3);
		Assert.Equal(0f, camera.transform.localPosition.z, 3);
		Assert.Equal(270f, camera.transform.localRotation.eulerAngles.y, 2);
		Assert.Equal(-1f, light.localPosition.z, 3);

		// The left button pans by 0.001 a pixel; no button does nothing.
		Input.mouseButtons[0] = true;
		// 200 pixels to the right move x by 0.2, from 3 to 2.8.
		preview.Dragged(new Vector2(200f, -100f));
		Input.mouseButtons[0] = false;
		preview.Dragged(new Vector2(500f, 500f));
		Assert.Equal(2.8f, camera.transform.localPosition.x, 3);
		Assert.Equal(1f, camera.transform.localPosition.y, 3);

		// Thirty steps in would pass 0.1, so the size stops at that floor; four steps out then
		// give 0.3, 0.05 a step.
		for (int i = 0; i < 30; i++)
		{
			preview.Scrolled(1f);
		}
		Assert.Equal(0.1f, camera.orthographicSize, 3);
		for (int i = 0; i < 4; i++)
		{
			preview.Scrolled(-1f);
		}
		Assert.Equal(0.3f, camera.orthographicSize, 3);

		// The stored zoom wins over a change made elsewhere.
		camera.orthographicSize = 0.9f;
		EngineLoop.RunFrame();
		Assert.Equal(0.3f, camera.orthographicSize, 3);

		UMADnaHumanoid dna = previewAvatar.GetDna<UMADnaHumanoid>();
		// UpdateDna takes an index into Names; the edit marks the shape dirty too.
		preview.UpdateDna(Array.IndexOf(dna.Names, "height"), 0.8f);
		Assert.Equal(0.8f, dna.height);
		Assert.True(previewAvatar.dirty && previewAvatar.isShapeDirty);

		// Reloading reads the file again (the edit is gone) and keeps the pose and zoom.
		group.GetChildById("reloadData").Pressed(0);
		Assert.Equal(0.55f, previewAvatar.GetDna<UMADnaHumanoid>().height);
		Assert.Equal(2.8f, camera.transform.localPosition.x, 3);
		Assert.Equal(270f, camera.transform.localRotation.eulerAngles.y, 2);
		Assert.Equal(-1f, light.localPosition.z, 3);
		Assert.Equal(0.3f, camera.orthographicSize, 3);

		// Closing drops the stored zoom; opening again starts from the camera's default.
		playerUI.windowManager.Close("archetypes");
		playerUI.windowManager.Open("archetypes", true);
		EngineLoop.RunFrame();
		Assert.Equal(1f, camera.orthographicSize);
		Assert.Equal(3f, camera.transform.localPosition.z, 3);
	}

	[Fact]
	public void PreviewFollowsTheSelectedProfile()
	{
		openPreview();
		PlayerProfile profile = new PlayerProfile();
		profile.Archetype = "BaseFemale";
		profile.SkinColor = new Color(0.4f, 0.3f, 0.2f, 1f);
		// One frame after the profile is selected, the preview shows it, using the profile's own
		// DNA object.
		ProfileSDF.SaveProfile("Ann", profile);
		ProfileSDF.SetSelectedProfile("Ann");
		EngineLoop.RunFrame();
		Assert.Equal("HumanFemale", previewAvatar.umaRecipe.raceData.raceName);
		Assert.Equal(profile.SkinColor, previewAvatar.umaRecipe.slotDataList[0].GetOverlayList()[0].color);
		Assert.Same(profile.Dna, previewAvatar.GetDna<UMADnaHumanoid>());
	}

	[Fact]
	public void CharacterCreatorBuildsARandomCharacterAndAppliesTheEdits()
	{
		GameObject root = add("CharacterCreator");
		// Controls stays inactive while its fields are wired, so the creator starts only once they
		// are all set.
		GameObject go = new GameObject("Controls");
		go.SetActive(false);
		go.transform.SetParent(root.transform, false);
		UMACustomization creator = go.AddComponent<UMACustomization>();
		// objects[0] is the UMA scene object made in the constructor.
		creator.UmaBase = objects[0];
		// The creator clones sliders and pickers from these inactive prefabs; each clone is named
		// after its gene or option and shows that name in lblName.
		creator.sliderPrefab = prefab(root, typeof(UISlider), "lblName", "lblValue");
		creator.colorPickerPrefab = prefab(root, typeof(NGuiColorPicker), "lblName");
		creator.extrasPickerPrefab = prefab(root, typeof(NGuiExtrasSelector), "lblName");
		creator.extrasPickerPrefab.gameObject.AddComponent<NGuiButtonOnClickHandler>();
		creator.btnHead = add("btnHead", typeof(NGuiButtonOnClickHandler), typeof(UISprite), typeof(Collider)).transform;
		creator.btnBody = add("btnBody", typeof(NGuiButtonOnClickHandler), typeof(UISprite), typeof(Collider)).transform;
		creator.cameraTrack = add("Camera", typeof(CameraTrack)).GetComponent<CameraTrack>();
		go.SetActive(true);
		EngineLoop.RunFrames(3);

		UMAData umaData = creator.umaData;
		Assert.Same(umaData.transform, creator.cameraTrack.target);
		Assert.Equal("HumanMale", umaData.umaRecipe.raceData.raceName);
		Assert.Equal("male_head", slotName(umaData, 0));
		// The random hair may be none, so the expected slot follows HairSlot.
		Assert.Equal(creator.HairSlot != null ? creator.HairSlot.asset.slotName : null, slotName(umaData, 8));
		// The skin colour is drawn from the palette set in the constructor.
		Assert.Contains(creator.SkinColors, c => c == creator.SkinColor);
		Assert.Equal(creator.SkinColor, umaData.umaRecipe.slotDataList[0].GetOverlayList()[0].color);
		Assert.NotNull(creator.transform.Find("muscle"));
		// Only body sliders show at first; head ones such as headSize appear after btnHead.
		Assert.Null(creator.transform.Find("headSize"));

		creator.btnHead.GetComponent<NGuiButtonOnClickHandler>().OnClick();
		EngineLoop.RunFrame();
		Assert.Null(creator.transform.Find("muscle"));
		// The head button's collider goes off and the body button turns grey.
		Assert.False(creator.btnHead.GetComponent<Collider>().enabled);
		Assert.Equal(Color.grey, creator.btnBody.GetComponent<UISprite>().color);

		Transform headSize = creator.transform.Find("headSize");
		headSize.GetComponent<UISlider>().value = 0.9f;
		Assert.Equal(0.9f, umaData.GetDna<UMADnaHumanoid>().headSize);
		Assert.Equal("0.9", headSize.Find("lblValue").GetComponent<UILabel>().text);
		Assert.Equal("headSize", headSize.Find("lblName").GetComponent<UILabel>().text);

		creator.transform.Find("hairColor").GetComponent<NGuiColorPicker>().OnSwatchClick(1);
		Assert.Equal(Color.red, creator.HairColor);

		// Stepping to the mohawk puts it in the hair slot, tinted with the hair colour; a name the library
		// lacks clears the slot.
		NGuiExtrasSelector hair = creator.transform.Find("Hair").GetComponent<NGuiExtrasSelector>();
		// Setting the value without an update, then stepping, rebuilds from the next entry:
		// male_mohawk.
		hair.SetValueNoUpdate("male_shaggy_hair");
		hair.OnStep(1);
		Assert.Equal("male_mohawk", slotName(umaData, 8));
		Assert.Equal(Color.red, umaData.umaRecipe.slotDataList[8].GetOverlayList()[0].color);
		hair.OnStep(1);
		Assert.Null(creator.HairSlot);
		Assert.Null(slotName(umaData, 8));

		NGuiExtrasSelector beard = creator.transform.Find("Facial Hair").GetComponent<NGuiExtrasSelector>();
		beard.SetValueNoUpdate("male_lawman_mustache");
		beard.OnStep(1);
		// Beards go in slot 26.
		Assert.Equal("male_shaggy_beard", slotName(umaData, 26));

		// A profile with no hair or beard loads bare, whatever the avatar before it wore.
		hair.OnStep(-1);
		creator.GenerateUMAFromProfile();
		Assert.Null(slotName(creator.umaData, 8));
		Assert.Null(slotName(creator.umaData, 26));

		// Enabled again with a profile set, the avatar and the sliders keep the profile's DNA.
		UMACustomization.currentPlayerProfile = new PlayerProfile();
		UMACustomization.currentPlayerProfile.Dna.handsSize = 0.8f;
		// Deactivating and activating again reruns the creator's start-up with the profile set.
		go.SetActive(false);
		go.SetActive(true);
		EngineLoop.RunFrames(3);
		Assert.Same(UMACustomization.currentPlayerProfile.Dna, creator.umaData.GetDna<UMADnaHumanoid>());
		Assert.Equal(0.8f, creator.transform.Find("handsSize").GetComponent<UISlider>().value);
	}

	private static Transform prefab(GameObject _root, Type _component, params string[] _labels)
	{
		GameObject prefab = new GameObject(_component.Name, _component);
		prefab.SetActive(false);
		prefab.transform.SetParent(_root.transform, false);
		foreach (string label in _labels)
		{
			new GameObject(label, typeof(UILabel)).transform.SetParent(prefab.transform, false);
		}
		return prefab.transform;
	}

	[Fact]
	public void PreviewBuilderKeepsTheModelWhite()
	{
		GameObject go = add("PlayerPreview");
		GameObject model = new GameObject("Model");
		model.transform.SetParent(new GameObject("AvatarNode").transform, false);
		model.transform.parent.SetParent(go.transform, false);
		SkinnedMeshRenderer renderer = model.AddComponent<SkinnedMeshRenderer>();
		// Index 1 lacks the _Color property and is left out of the checks.
		renderer.materials = new[] { new Material("_Color"), new Material(), new Material("_Color"), new Material("_Color") };
		renderer.materials[0].color = Color.red;
		renderer.materials[3].color = Color.blue;
		GameObject cameraNode = new GameObject("CameraNode");
		cameraNode.transform.SetParent(go.transform, false);
		RenderTexture texture = new RenderTexture(64, 64, 24);
		// The builder returns the texture of its CameraNode camera.
		cameraNode.AddComponent<Camera>().targetTexture = texture;
		UMAPlayerPreviewBuilder builder = go.AddComponent<UMAPlayerPreviewBuilder>();
		EngineLoop.RunFrame();
		Assert.Equal(Color.white, renderer.materials[0].color);
		Assert.Equal(Color.white, renderer.materials[3].color);
		Assert.Same(texture, builder.GetTexture());
	}

	[Fact]
	public void CameraControlsTurnOnlyWhileDraggingOverThePreviewByAtMost20APerFrame()
	{
		GameObject go = add("UmaPreview");
		go.SetActive(false);
		// Added while inactive, so previewBase and mirrorBackground are set before it runs.
		UmaPreviewCameraControls controls = go.AddComponent<UmaPreviewCameraControls>();
		controls.previewBase = add("PreviewBase").transform;
		controls.mirrorBackground = add("Mirror", typeof(UITexture)).GetComponent<UITexture>();
		go.SetActive(true);
		// The button is held without hover, so the first move of 50 pixels does not turn.
		Input.mouseButtons[0] = true;
		Input.mousePosition = new Vector3(100f, 100f, 0f);
		EngineLoop.RunFrame();
		Input.mousePosition = new Vector3(50f, 100f, 0f);
		EngineLoop.RunFrame();
		Assert.Equal(Quaternion.identity, controls.previewBase.localRotation);

		controls.OnHover(true);
		// 50 pixels in a frame are capped at 20 degrees; the next 10 pixels back turn 10 degrees
		// back, one degree a pixel.
		Input.mousePosition = new Vector3(0f, 100f, 0f);
		EngineLoop.RunFrame();
		Assert.Equal(20f, controls.previewBase.localRotation.eulerAngles.y, 2);
		// The mirror background shifts with the turn: 20 degrees give uvRect x -0.1.
		Assert.Equal(-0.1f, controls.mirrorBackground.uvRect.x, 4);
		Input.mousePosition = new Vector3(10f, 100f, 0f);
		EngineLoop.RunFrame();
		Assert.Equal(10f, controls.previewBase.localRotation.eulerAngles.y, 2);

		// Releasing the button stops the turning even while hovering.
		controls.OnPress(false);
		Input.mousePosition = new Vector3(-40f, 100f, 0f);
		EngineLoop.RunFrame();
		Assert.Equal(10f, controls.previewBase.localRotation.eulerAngles.y, 2);
	}

	[Fact]
	public void ScreenshotDataLabelsTheBackgroundColourOnlyWithTheHudOnAndTheBackgroundHidden()
	{
		GameManager gameManager = add("GameManager").AddComponent<GameManager>();
		gameManager.World = new World();
		add("ScreenshotData").AddComponent<ScreenshotData>();
		gameManager.backgroundColor = Color.green;
		gameManager.bShowBackground = false;
		LocalPlayerUI ui = add("LocalPlayerUI").AddComponent<LocalPlayerUI>();
		// No local player is in the world yet, so there is no label.
		EngineLoop.RunFrame();
		Assert.Empty(GUI.labels);

		gameManager.World.Entities.Add(add("Player").AddComponent<EntityPlayerLocal>());
		EngineLoop.RunFrame();
		// The label is the colour's ToString with three decimals, at 10,10 and 200 by 20.
		Assert.Equal("RGBA(0.000, 1.000, 0.000, 1.000)", Assert.Single(GUI.labels).Value);
		Assert.Equal(new Rect(10f, 10f, 200f, 20f), GUI.labels[0].Key);

		// Showing the background or hiding the HUD each removes the label.
		gameManager.bShowBackground = true;
		EngineLoop.RunFrame();
		Assert.Empty(GUI.labels);
		gameManager.bShowBackground = false;
		ui.windowManager.bHUDEnabled = false;
		EngineLoop.RunFrame();
		Assert.Empty(GUI.labels);
	}

	[Fact]
	public void AnimatedTextureStepsSixteenFramesASecondAcrossTheSheetAndWraps()
	{
		GameObject go = add("AnimatedTexture");
		go.SetActive(false);
		UITexture texture = go.AddComponent<UITexture>();
		// 256 by 128 in 64-pixel frames is a 4x2 sheet of eight frames, each a quarter wide and
		// half high in uv.
		texture.mainTexture = new Texture2D(256, 128);
		UIAnimatedTextureMono anim = go.AddComponent<UIAnimatedTextureMono>();
		anim.SingleFrameWidth = 64;
		anim.SingleFrameHeight = 64;
		go.SetActive(true);
		// 21 frames at 60 a second reach frame 5.6 of the 4x2 sheet: column 1, row 1.
		EngineLoop.RunFrames(21);
		Assert.Equal(new Rect(0.25f, 0.5f, 0.25f, 0.5f), texture.uvRect);
		Assert.False(texture.isDirty);
		// 36 frames reach 9.6, which wraps to 1.6.
		EngineLoop.RunFrames(15);
		Assert.Equal(new Rect(0.25f, 0f, 0.25f, 0.5f), texture.uvRect);
	}
}
