// The character screens: the archetype preview window opened by the game's UI, the character creator,
// the preview helpers and the small engine scripts, each created as the engine would from a scene.
using System;
using System.Collections.Generic;
using UMA;
using UnityEngine;

public static class CharacterCommands
{
	/// <summary>
	/// The first argument is skipped. The second, when given, names the archetype to select,
	/// otherwise BaseFemale.
	/// </summary>
	public static int RunArchetypePreview(string[] _args)
	{
		string name = _args.Length > 1 ? _args[1] : "BaseFemale";
		ArchetypesFromXml.Load(new XmlFile("archetypes"), Archetype.ArchetypeBundle.None);
		GameObject scene = UmaScene();
		LocalPlayerUI playerUI = new GameObject("LocalPlayerUI").AddComponent<LocalPlayerUI>();
		// One frame lets the new UI object run its start-up before a window is opened.
		EngineLoop.RunFrame();

		playerUI.windowManager.Open("archetypes", true);
		XUiC_ArchetypesWindowGroup group = (XUiC_ArchetypesWindowGroup)playerUI.xui.FindWindowGroupByName("archetypes");
		XUiC_ArchetypePreviewWindow preview = group.GetChildByType<XUiC_ArchetypePreviewWindow>();
		ArchetypePreviewUtility rig = preview.archetypePreview;
		// Two frames let the rig build its avatar before the recipe and texture are read. Later
		// steps wait the same way after each change.
		EngineLoop.RunFrames(2);
		Console.WriteLine("opened: rig active {0}, texture {1}x{2}", rig.RenderTextureSystem.ParentGO.activeSelf, rig.RenderTexture.width, rig.RenderTexture.height);
		PrintRecipe("player profile", rig.umaDynamicAvatar.umaData);

		group.SelectArchetype(name);
		EngineLoop.RunFrames(2);
		PrintRecipe("archetype " + name, rig.umaDynamicAvatar.umaData);
		// An unknown name is selected on purpose, and the recipe printed next shows what the
		// preview holds afterwards.
		group.SelectArchetype("NoSuchArchetype");
		EngineLoop.RunFrames(2);
		PrintRecipe("after an unknown name", rig.umaDynamicAvatar.umaData);

		group.GetChildById("clothesToggle").Pressed(0);
		EngineLoop.RunFrames(2);
		PrintRecipe("clothes off", rig.umaDynamicAvatar.umaData);
		// A second press turns clothes back on, so the steps below work on the clothed avatar.
		group.GetChildById("clothesToggle").Pressed(0);
		EngineLoop.RunFrames(2);

		UMADnaHumanoid dna = rig.umaDynamicAvatar.umaData.GetDna<UMADnaHumanoid>();
		// The gene index is found from its name in Names. The printout then shows the new height
		// and whether the avatar was marked dirty.
		preview.UpdateDna(Array.IndexOf(dna.Names, "height"), 0.8f);
		Console.WriteLine("dna edit: height {0}, avatar dirty {1}", dna.height.ToCultureInvariantString(), rig.umaDynamicAvatar.umaData.dirty);
		EngineLoop.RunFrame();
		Console.WriteLine("  rebuilt: dirty {0}", rig.umaDynamicAvatar.umaData.dirty);

		PrintCamera("camera at start", rig);
		// The button is held only for the Dragged call: button 1 (right) turns the camera and
		// button 0 (left) pans it.
		Input.mouseButtons[1] = true;
		preview.Dragged(new Vector2(90f, 0f));
		Input.mouseButtons[1] = false;
		PrintCamera("right drag 90 px (turn)", rig);
		Input.mouseButtons[0] = true;
		preview.Dragged(new Vector2(200f, -100f));
		Input.mouseButtons[0] = false;
		PrintCamera("left drag 200,-100 px (pan)", rig);
		for (int i = 0; i < 6; i++)
		{
			preview.Scrolled(1f);
		}
		PrintCamera("scroll up 6 steps", rig);
		for (int i = 0; i < 30; i++)
		{
			preview.Scrolled(-1f);
		}
		EngineLoop.RunFrame();
		PrintCamera("scroll down 30 steps", rig);

		group.GetChildById("reloadData").Pressed(0);
		EngineLoop.RunFrames(2);
		// After a reload the group may hold no archetype, and then the preview shows the player
		// profile.
		PrintRecipe("reloaded " + (group.archetype != null ? group.archetype.Name : "(no archetype, player profile)"), rig.umaDynamicAvatar.umaData);
		PrintCamera("camera kept", rig);

		PlayerProfile profile = new PlayerProfile();
		profile.Archetype = "BaseFemale";
		profile.IsMale = false;
		profile.SkinColor = new Color(0.4f, 0.3f, 0.2f, 1f);
		profile.HairColor = new Color(0.9f, 0.1f, 0.1f, 1f);
		profile.EyeColor = new Color(0.1f, 0.5f, 0.1f, 1f);
		// The profile is saved and selected by name, and the preview is expected to pick it up
		// within two frames without reopening.
		ProfileSDF.SaveProfile("Ann", profile);
		ProfileSDF.SetSelectedProfile("Ann");
		EngineLoop.RunFrames(2);
		PrintRecipe("profile Ann selected", rig.umaDynamicAvatar.umaData);

		// The avatar is kept before closing, because once it is destroyed Unity's overloaded ==
		// reports it as null.
		GameObject avatar = rig.umaDynamicAvatar.gameObject;
		playerUI.windowManager.Close("archetypes");
		EngineLoop.RunFrame();
		Console.WriteLine("closed: avatar removed {0}, rig active {1}", avatar == null, rig.RenderTextureSystem.ParentGO.activeSelf);
		// The editor opens after the profile was selected, so its preview starts from profile Ann.
		playerUI.windowManager.Open("archetypeEditor", true);
		EngineLoop.RunFrame();
		XUiC_ArchetypePreviewWindow editor = playerUI.xui.FindWindowGroupByName("archetypeEditor").GetChildByType<XUiC_ArchetypePreviewWindow>();
		PrintRecipe("archetype editor (" + editor.GetType().Name + ") opened with profile Ann", editor.archetypePreview.umaDynamicAvatar.umaData);
		// DestroyImmediate is used because no later frame runs, and Destroy only takes effect at
		// the end of a frame.
		UnityEngine.Object.DestroyImmediate(playerUI.gameObject);
		UnityEngine.Object.DestroyImmediate(scene);
		return 0;
	}

	public static int RunCharacterCreator()
	{
		ArchetypesFromXml.Load(new XmlFile("archetypes"), Archetype.ArchetypeBundle.None);
		// A fixed seed makes the random character, and so every printout below, the same on each
		// run.
		UnityEngine.Random.InitState(7);
		UMACustomization creator = CreatorScene();
		// Three frames let the creator's start-up and the avatar build finish before anything is
		// read.
		EngineLoop.RunFrames(3);
		UMAData umaData = creator.umaData;
		Console.WriteLine("random character: {0}", creator.IsMale ? "male" : "female");
		PrintRecipe("generated", umaData);
		Console.WriteLine("body tab controls: {0}", Controls(creator.transform));
		Console.WriteLine("  sliders: {0}", Sliders(creator.transform));

		creator.btnHead.GetComponent<NGuiButtonOnClickHandler>().OnClick();
		EngineLoop.RunFrames(2);
		Console.WriteLine("head tab controls: {0}", Controls(creator.transform));
		Console.WriteLine("  head button {0}, body button {1}", creator.btnHead.GetComponent<UISprite>().color, creator.btnBody.GetComponent<UISprite>().color);

		UISlider headSize = creator.transform.Find("headSize").GetComponent<UISlider>();
		// Dna, label and dirty are read before any frame runs, so they show only what the value
		// change did by itself.
		headSize.value = 0.9f;
		Console.WriteLine("slider headSize 0.9: dna headSize {0}, label {1}, avatar dirty {2}", creator.umaDna.headSize.ToCultureInvariantString(), headSize.transform.Find("lblValue").GetComponent<UILabel>().text, umaData.dirty);
		EngineLoop.RunFrames(2);

		// Swatch indexes count from 0 into the palettes set up in UmaScene. Eyes have three
		// colours, so 2 is their last.
		creator.transform.Find("hairColor").GetComponent<NGuiColorPicker>().OnSwatchClick(2);
		creator.transform.Find("eyeColor").GetComponent<NGuiColorPicker>().OnSwatchClick(2);
		EngineLoop.RunFrames(2);
		Console.WriteLine("hair colour swatch 2, eye colour swatch 2: hair {0}, eyes {1}", Rgb(creator.HairColor), Rgb(creator.EyeColor));
		NGuiExtrasSelector hair = creator.transform.Find("Hair").GetComponent<NGuiExtrasSelector>();
		hair.OnStep(1);
		EngineLoop.RunFrames(2);
		Console.WriteLine("hair selector next: {0}, slot 8 {1}", hair.Value, creator.HairSlot != null ? creator.HairSlot.asset.slotName : "none");
		NGuiExtrasSelector beard = creator.transform.Find("Facial Hair").GetComponent<NGuiExtrasSelector>();
		beard.OnStep(-1);
		EngineLoop.RunFrames(2);
		Console.WriteLine("beard selector previous: {0}, slot 26 {1}", beard.Value, creator.BeardSlot != null ? creator.BeardSlot.asset.slotName : "none");
		PrintRecipe("head edited", umaData);

		creator.btnBody.GetComponent<NGuiButtonOnClickHandler>().OnClick();
		EngineLoop.RunFrames(2);
		// Skin has four colours, so swatch 3 is its last.
		creator.transform.Find("skinColor").GetComponent<NGuiColorPicker>().OnSwatchClick(3);
		EngineLoop.RunFrames(2);
		Console.WriteLine("body tab, skin colour swatch 3: skin {0}", Rgb(creator.SkinColor));
		PrintRecipe("body edited", umaData);
		// The creator's parent is the root built in CreatorScene, so this also removes the
		// library, prefabs, buttons and camera.
		UnityEngine.Object.DestroyImmediate(creator.transform.parent.gameObject);
		return 0;
	}

	public static int RunPreviewHelpers()
	{
		// The preview scene: an avatar node with a tinted model, and a camera rendering into a texture.
		GameObject go = new GameObject("PlayerPreview");
		GameObject avatarNode = new GameObject("AvatarNode");
		avatarNode.transform.SetParent(go.transform, false);
		GameObject model = new GameObject("Model");
		model.transform.SetParent(avatarNode.transform, false);
		SkinnedMeshRenderer renderer = model.AddComponent<SkinnedMeshRenderer>();
		// The middle material has no _Color, to show how the helper treats such a material.
		// Materials prints it as "(no _Color)".
		renderer.materials = new Material[] { new Material("_Color"), new Material(), new Material("_Color") };
		renderer.materials[0].color = Color.red;
		renderer.materials[2].color = Color.blue;
		GameObject cameraNode = new GameObject("CameraNode");
		cameraNode.transform.SetParent(go.transform, false);
		cameraNode.AddComponent<Camera>().targetTexture = new RenderTexture(256, 512, 24);
		UMAPlayerPreviewBuilder builder = go.AddComponent<UMAPlayerPreviewBuilder>();
		Console.WriteLine("materials before: {0}", Materials(renderer));
		EngineLoop.RunFrame();
		Console.WriteLine("after Start: {0}", Materials(renderer));
		renderer.materials[0].color = Color.green;
		EngineLoop.RunFrame();
		Console.WriteLine("tinted green, after Update: {0}", Materials(renderer));
		Texture texture = builder.GetTexture();
		Console.WriteLine("texture: {0} {1}x{2}", texture.GetType().Name, texture.width, texture.height);

		GameObject preview = new GameObject("UmaPreview");
		// The object is kept inactive while its fields are set, so the component does not wake
		// before previewBase and mirrorBackground exist.
		preview.SetActive(false);
		UmaPreviewCameraControls controls = preview.AddComponent<UmaPreviewCameraControls>();
		controls.previewBase = new GameObject("PreviewBase").transform;
		controls.mirrorBackground = new GameObject("Mirror").AddComponent<UITexture>();
		preview.SetActive(true);
		// The pointer gets a known place before the first frame, so each drag below is measured
		// from it.
		Input.mousePosition = new Vector3(400f, 300f, 0f);
		EngineLoop.RunFrame();
		controls.OnHover(true);
		// The left button stays held through the moves, and each frame adds dx across and 5 px
		// vertically.
		Input.mouseButtons[0] = true;
		float[] moves = { -10f, -30f, 15f };
		foreach (float dx in moves)
		{
			Input.mousePosition += new Vector3(dx, 5f, 0f);
			EngineLoop.RunFrame();
			Console.WriteLine("drag {0} px: yaw {1}, backdrop uvRect {2}", dx, controls.previewBase.localRotation.eulerAngles.y.ToString("0.##"), controls.mirrorBackground.uvRect);
		}
		// Release is signalled through OnPress while Input still reports the button held, so the
		// -20 px move after it tests the release alone.
		controls.OnPress(false);
		Input.mousePosition += new Vector3(-20f, 0f, 0f);
		EngineLoop.RunFrame();
		Console.WriteLine("released, moved -20 px: yaw {0}, backdrop uvRect {1}", controls.previewBase.localRotation.eulerAngles.y.ToString("0.##"), controls.mirrorBackground.uvRect);
		Input.mouseButtons[0] = false;
		UnityEngine.Object.DestroyImmediate(go);
		UnityEngine.Object.DestroyImmediate(preview);
		return 0;
	}

	public static int RunScreenshotAnim()
	{
		GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
		gameManager.World = new World();
		gameManager.World.Entities.Add(new GameObject("Player").AddComponent<EntityPlayerLocal>());
		LocalPlayerUI playerUI = new GameObject("LocalPlayerUI").AddComponent<LocalPlayerUI>();
		new GameObject("ScreenshotData").AddComponent<ScreenshotData>();
		gameManager.backgroundColor = new Color(0f, 1f, 0f, 1f);
		EngineLoop.RunFrame();
		Console.WriteLine("background shown: labels [{0}]", Labels());
		gameManager.bShowBackground = false;
		EngineLoop.RunFrame();
		Console.WriteLine("background hidden: labels [{0}]", Labels());
		playerUI.windowManager.bHUDEnabled = false;
		EngineLoop.RunFrame();
		Console.WriteLine("HUD off: labels [{0}]", Labels());

		// A 256x128 sheet of 64x64 frames: 4 columns, 2 rows; 16 frames a second at 60 frames a second.
		GameObject sheet = new GameObject("AnimatedTexture");
		// The object stays inactive until the frame size is set, so the animator does not wake
		// with the default size.
		sheet.SetActive(false);
		UITexture texture = sheet.AddComponent<UITexture>();
		texture.mainTexture = new Texture2D(256, 128);
		UIAnimatedTextureMono anim = sheet.AddComponent<UIAnimatedTextureMono>();
		anim.SingleFrameWidth = 64;
		anim.SingleFrameHeight = 64;
		sheet.SetActive(true);
		// At the rate above a sheet frame lasts 3.75 loop frames. So 33 loop frames pass about 8.8
		// of the 8 sheet frames and wrap once, and every fourth frame from 1 to 33 is printed.
		for (int frame = 1; frame <= 33; frame++)
		{
			EngineLoop.RunFrame();
			if (frame % 4 == 1)
			{
				Console.WriteLine("frame {0,2}: uvRect {1}", frame, texture.uvRect);
			}
		}
		UnityEngine.Object.DestroyImmediate(sheet);
		UnityEngine.Object.DestroyImmediate(playerUI.gameObject);
		UnityEngine.Object.DestroyImmediate(gameManager.gameObject);
		return 0;
	}

	// The scene's avatar library: generator, libraries with the hair and beard slots (each tagged with its
	// overlay) and the character creator's colour palettes.
	public static GameObject UmaScene()
	{
		GameObject scene = new GameObject("UMA", typeof(UMAGenerator), typeof(SlotLibrary), typeof(OverlayLibrary), typeof(RaceLibrary));
		string[] slots =
		{
			"male_base_hair", "male_shaggy_hair", "male_mohawk", "unisex_hair_dreads", "unisex_hair_afro", "male_hair_short_shaggy", "male_hair_pomp",
			"male_hair_long_pomp", "male_hair_bun", "unisex_hair_raider", "male_hair_sideshave_longtop", "unisex_viking_braid",
			"female_base_hair", "female_shaggy_hair", "female_mohawk", "female_hair_bun", "female_hair_buns", "female_hair_choppy", "female_hair_long",
			"female_hair_ponytail03", "female_hair_edgy", "female_sideshave_hair", "female_hair_shaggy02", "female_ponytail",
			"male_lawman_mustache", "male_shaggy_beard", "male_shaggy_goatee", "male_spaniard_goatee", "male_regent_mustache", "male_beard_long_handlebar",
			"male_beard_walrus", "male_beast_beard", "male_mountain_man_beard", "male_wizard_beard"
		};
		foreach (string slot in slots)
		{
			scene.GetComponent<SlotLibrary>().slotElementList.Add(new SlotDataAsset(slot, slot));
			scene.GetComponent<OverlayLibrary>().overlayElementList.Add(slot);
		}
		// Each palette is one pixel row with one pixel per colour: skin and hair hold 4, eyes 3.
		Resources.assets["Textures/UI/skinColors"] = Palette(new Color32(255, 224, 196, 255), new Color32(234, 192, 134, 255), new Color32(198, 134, 66, 255), new Color32(141, 85, 36, 255));
		Resources.assets["Textures/UI/hairColors"] = Palette(new Color32(20, 20, 20, 255), new Color32(90, 56, 37, 255), new Color32(230, 190, 110, 255), new Color32(170, 60, 30, 255));
		Resources.assets["Textures/UI/eyeColors"] = Palette(new Color32(70, 110, 150, 255), new Color32(90, 130, 80, 255), new Color32(100, 70, 40, 255));
		return scene;
	}

	// The character creator's scene: its prefabs (slider, colour picker, extras picker with their labels),
	// the tab buttons, the camera and the avatar library. Fields are set before the object wakes, as a scene
	// loads them.
	public static UMACustomization CreatorScene()
	{
		GameObject root = new GameObject("CharacterCreator");
		GameObject scene = UmaScene();
		scene.transform.SetParent(root.transform, false);
		GameObject go = new GameObject("Controls");
		go.SetActive(false);
		go.transform.SetParent(root.transform, false);
		UMACustomization creator = go.AddComponent<UMACustomization>();
		creator.UmaBase = scene;
		creator.sliderPrefab = Prefab(root, "SliderPrefab", typeof(UISlider), "lblName", "lblValue");
		creator.colorPickerPrefab = Prefab(root, "ColorPickerPrefab", typeof(NGuiColorPicker), "lblName");
		creator.extrasPickerPrefab = Prefab(root, "ExtrasPickerPrefab", typeof(NGuiExtrasSelector), "lblName");
		creator.extrasPickerPrefab.gameObject.AddComponent<NGuiButtonOnClickHandler>();
		creator.btnHead = Button(root, "btnHead");
		creator.btnBody = Button(root, "btnBody");
		creator.cameraTrack = new GameObject("Camera", typeof(Camera), typeof(CameraTrack)).GetComponent<CameraTrack>();
		creator.cameraTrack.transform.SetParent(root.transform, false);
		go.SetActive(true);
		return creator;
	}

	private static Transform Prefab(GameObject _root, string _name, Type _component, params string[] _labels)
	{
		GameObject prefab = new GameObject(_name);
		// The template stays inactive so it never wakes itself. Its labels are children with the
		// names the controls are read by, such as lblValue.
		prefab.SetActive(false);
		prefab.transform.SetParent(_root.transform, false);
		prefab.AddComponent(_component);
		foreach (string label in _labels)
		{
			new GameObject(label, typeof(UILabel)).transform.SetParent(prefab.transform, false);
		}
		return prefab.transform;
	}

	private static Transform Button(GameObject _root, string _name)
	{
		GameObject button = new GameObject(_name, typeof(NGuiButtonOnClickHandler), typeof(UISprite), typeof(Collider));
		button.transform.SetParent(_root.transform, false);
		return button.transform;
	}

	private static Texture2D Palette(params Color32[] _colors)
	{
		// Pixel i in row 0 holds colour i, so a texture of n colours is n by 1.
		Texture2D texture = new Texture2D(_colors.Length, 1);
		for (int i = 0; i < _colors.Length; i++)
		{
			texture.SetPixel(i, 0, _colors[i]);
		}
		return texture;
	}

	/// <summary>
	/// Genes equal to exactly 0.5 are left out, and the rest are rounded to three places, so
	/// 0.80001 prints as 0.8.
	/// </summary>
	private static void PrintRecipe(string _what, UMAData _umaData)
	{
		Console.WriteLine("{0}: race {1}, dirty {2}", _what, _umaData.umaRecipe.raceData.raceName, _umaData.dirty);
		for (int i = 0; i < _umaData.umaRecipe.slotDataList.Length; i++)
		{
			SlotData slot = _umaData.umaRecipe.slotDataList[i];
			if (slot != null)
			{
				Console.WriteLine("  slot {0,2} {1}: {2}", i, slot.slotName, string.Join(", ", slot.GetOverlayList().ConvertAll(o => o.overlayName + " " + Rgb(o.color))));
			}
		}
		UMADnaHumanoid dna = _umaData.GetDna<UMADnaHumanoid>();
		List<string> genes = new List<string>();
		for (int i = 0; i < dna.Count; i++)
		{
			if (dna.Values[i] != 0.5f)
			{
				genes.Add(dna.Names[i] + "=" + dna.Values[i].ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
			}
		}
		Console.WriteLine("  dna: {0}", genes.Count == 0 ? "all 0.5" : string.Join(" ", genes));
	}

	private static void PrintCamera(string _what, ArchetypePreviewUtility _rig)
	{
		Transform camera = _rig.RenderCamera.transform;
		Console.WriteLine("{0}: position {1}, rotation {2}, light {3}, zoom (ortho size) {4}", _what, camera.localPosition, camera.localRotation.eulerAngles, _rig.RenderTextureSystem.LightGO.transform.localPosition, _rig.RenderCamera.orthographicSize.ToCultureInvariantString());
	}

	private static string Controls(Transform _t)
	{
		List<string> names = new List<string>();
		// Only direct children are listed, in sibling order.
		foreach (Transform child in _t)
		{
			names.Add(child.name);
		}
		return string.Join(" ", names);
	}

	private static string Sliders(Transform _t)
	{
		List<string> values = new List<string>();
		foreach (Transform child in _t)
		{
			UISlider slider = child.GetComponent<UISlider>();
			if (slider != null)
			{
				// Every slider child is taken to have a lblValue label, as the slider prefab in
				// CreatorScene does.
				values.Add(child.name + "=" + child.Find("lblValue").GetComponent<UILabel>().text);
			}
		}
		return string.Join(" ", values);
	}

	private static string Materials(SkinnedMeshRenderer _renderer)
	{
		return string.Join(", ", Array.ConvertAll(_renderer.materials, m => m.HasProperty("_Color") ? Rgb(m.color) : "(no _Color)"));
	}

	private static string Labels()
	{
		return string.Join(", ", GUI.labels.ConvertAll(l => l.Key + " '" + l.Value + "'"));
	}

	private static string Rgb(Color _c)
	{
		Color32 c = _c;
		return c.r + "," + c.g + "," + c.b;
	}
}
