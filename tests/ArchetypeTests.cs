using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UMA;
using UMA.PoseTools;
using UnityEngine;
using Xunit;

/// <summary>
/// Archetypes, their alt hair slots and the entity class list are static, so the constructor
/// empties them and each test starts from nothing loaded.
/// </summary>
public class ArchetypeTests : IDisposable
{
	private readonly GameObject scene;

	private readonly World world = new World();

	public ArchetypeTests()
	{
		// Dispose calls this again, after some tests have pointed Application.dataPath at a
		// scratch folder.
		TestEnvironment.UseRepoData();
		Archetypes.Instance = null;
		Archetypes.AltHairSlots.Clear();
		EntityClass.list.Clear();
		// One test turns dedicated-server mode on; the flag is static, so it is set back here.
		GameManager.IsDedicatedServer = false;
		// The generator and the libraries live on this object; tests reach them as
		// UMAGenerator.Instance, SlotLibrary.Instance and OverlayLibrary.Instance.
		scene = new GameObject("UMA", typeof(UMAGenerator), typeof(SlotLibrary), typeof(OverlayLibrary), typeof(RaceLibrary));
	}

	public void Dispose()
	{
		foreach (Entity e in world.Entities)
		{
			UnityEngine.Object.DestroyImmediate(e.gameObject);
		}
		UnityEngine.Object.DestroyImmediate(scene);
		TestEnvironment.UseRepoData();
	}

	private static void loadRepoFiles()
	{
		ArchetypesFromXml.Load(new XmlFile("archetypes"), Archetype.ArchetypeBundle.None);
		EntityClassesFromXml.Load(new XmlFile("entityclasses"));
	}

	// A scratch game folder, so that Save writes nowhere near the checkout.
	private static string useScratchGameFolder()
	{
		// A fresh folder per call, e.g. Scratch/game plus 32 hex digits/Data/Config;
		// Application.dataPath becomes its Data folder, one level up.
		string config = Path.Combine(TestEnvironment.Scratch, "game" + Guid.NewGuid().ToString("N"), "Data", "Config");
		Directory.CreateDirectory(config);
		Application.dataPath = Path.GetDirectoryName(config);
		return config;
	}

	/// <summary>
	/// Flattens every archetype field a save must keep into one string, so a round trip can be
	/// compared as a list of strings; slot order and values both count.
	/// </summary>
	private static string describe(Archetype _a)
	{
		List<string> parts = new List<string>();
		foreach (UMASlot s in _a.BaseSlots.Concat(_a.PreviewSlots))
		{
			// Masks are recorded by index only.
			parts.Add(s.Index + ":" + s.Name + "[" + string.Join(",", s.Textures) + "|" + string.Join(",", s.Colors) + "|" + string.Join(",", s.Masks.ConvertAll(m => m.Index.ToString())) + "]");
		}
		List<string> poses = new List<string>();
		foreach (KeyValuePair<string, float> p in _a.ExpressionData.ExpressionValues)
		{
			poses.Add(p.Key + "=" + p.Value);
		}
		Color32 alt = _a.AltHairColor, hair = _a.HairColor, eye = _a.EyeColor, skin = _a.SkinColor;
		return string.Join(";", _a.Name, _a.IsMale, _a.CanCustomize, _a.Type, _a.BundleType, _a.VoiceSet, _a.CurrentStance, alt, hair, eye, skin,
			string.Join(" ", parts), _a.ExpressionData.BlinkingEnabled, _a.ExpressionData.BlinkDuration, _a.ExpressionData.BlinkMinDelay, _a.ExpressionData.BlinkMaxDelay,
			_a.ExpressionData.SaccadesEnabled, string.Join(" ", poses), string.Join(",", _a.Dna.Values));
	}

	/// <summary>
	/// Empty slots are skipped, but the others keep their index, so "8:" means slot 8; Color32
	/// prints as RGBA with byte values.
	/// </summary>
	private static string slotsOf(UMAData _umaData)
	{
		List<string> list = new List<string>();
		for (int i = 0; i < _umaData.umaRecipe.slotDataList.Length; i++)
		{
			SlotData slot = _umaData.umaRecipe.slotDataList[i];
			if (slot != null)
			{
				list.Add(i + ":" + slot.slotName + "(" + string.Join(",", slot.GetOverlayList().ConvertAll(o => o.overlayName + " " + (Color32)o.color)) + ")");
			}
		}
		return string.Join(" ", list);
	}

	[Fact]
	public void LoadReadsArchetypesPartsExpressionsDnaAndAltHair()
	{
		ArchetypesFromXml.Load(new XmlFile("archetypes"), Archetype.ArchetypeBundle.None);

		// List equality also checks the order of the names.
		Assert.Equal(new List<string> { "BaseMale", "BaseFemale", "ZombieFarmer" }, Archetypes.Instance.GetArchetypeNames());
		Assert.Null(Archetypes.Instance.GetArchetype("Nobody"));
		Archetype male = Archetypes.Instance.GetArchetype("BaseMale");
		Assert.True(male.IsMale && male.CanCustomize);
		Assert.Equal(ArchetypeType.Player, male.Type);
		Assert.Equal(new Color32(225, 185, 160, 255), (Color32)male.SkinColor);
		Assert.Equal(Color.cyan, male.AltHairColor);
		Assert.Equal(new List<string> { "male_head_skin", "male_eyes" }, male.BaseSlots[0].Textures);
		Assert.Equal(new List<string> { "skin", "eye" }, male.BaseSlots[0].Colors);
		Assert.Equal(8, male.BaseSlots[1].Index);
		Assert.Equal("male_shirt", male.PreviewSlots[0].Name);
		Assert.True(male.ExpressionData.BlinkingEnabled);
		Assert.Equal(10, male.ExpressionData.BlinkMaxDelay);
		Assert.Equal(0.1f, male.ExpressionData.ExpressionValues["browsIn"]);
		// Every pose in PoseNames gets a value, not only those the file lists.
		Assert.Equal(ExpressionPlayer.PoseNames.Length, male.ExpressionData.ExpressionValues.Count);
		Assert.Equal(0.6f, male.Dna.Values[Array.IndexOf(male.Dna.Names, "muscle")]);
		Archetype female = Archetypes.Instance.GetArchetype("BaseFemale");
		Assert.False(female.IsMale);
		Archetype zombie = Archetypes.Instance.GetArchetype("ZombieFarmer");
		Assert.True(zombie.IsMale && !zombie.CanCustomize);
		Assert.Equal(ArchetypeType.Zombie, zombie.Type);
		Assert.Equal(8, zombie.BaseSlots[2].Masks[0].Index);
		// The old gene name upperWeight is read as weight.
		Assert.Equal(0.3f, zombie.Dna.Values[Array.IndexOf(zombie.Dna.Names, "weight")]);
		// upperWeight remains a gene of its own, with its own value.
		Assert.Equal(0.5f, zombie.Dna.Values[Array.IndexOf(zombie.Dna.Names, "upperWeight")]);
		UMAAltSlot alt = Archetypes.AltHairSlots["male_hair_long"];
		Assert.Equal("male_hair_long_short", alt.SlotData.Name);
		Assert.Equal("hair_under_hat", alt.AltOverlay);
	}

	[Fact]
	public void LoadSkipsIncompletePartsAndUnknownValues()
	{
		string config = useScratchGameFolder();
		// Each part tests a rule: a part without mesh or layer is dropped, a texture without a
		// name is ignored, colours default to white and a mask needs a layer. An unreadable gene
		// value leaves height at 0.5, an unknown gene is ignored, and upperMuscle is read as
		// muscle.
		File.WriteAllText(Path.Combine(config, "archetypes.xml"),
			"<archetypes><other/><archetype name=\"BaseFemale\" male=\"true\"><base_mesh_parts>"
			+ "<part slot=\"head\" layer=\"inner\" texture=\"no_mesh\"/>"
			+ "<part slot=\"head\" mesh=\"no_layer\"/>"
			+ "<part slot=\"chest\" layer=\"inner\" mesh=\"torso\" texture=\"torso_skin\"><texture name=\"tattoo\"/><texture color=\"red\"/><mask slot=\"legs\"/><mask slot=\"legs\" layer=\"2\"/></part>"
			+ "</base_mesh_parts><dna><gene name=\"height\" value=\"tall\"/><gene name=\"tail\" value=\"1\"/><gene name=\"upperMuscle\" value=\"0.9\"/></dna></archetype></archetypes>");
		File.WriteAllText(Path.Combine(config, "archetypes2.xml"), "<archetypes/>");

		ArchetypesFromXml.Load(new XmlFile("archetypes"), Archetype.ArchetypeBundle.None);
		ArchetypesFromXml.Load(new XmlFile("archetypes2"), Archetype.ArchetypeBundle.Preorder);

		Archetype a = Archetypes.Instance.GetArchetype("BaseFemale");
		// BaseFemale stays female although its element says male="true".
		Assert.False(a.IsMale);
		UMASlot torso = Assert.Single(a.BaseSlots);
		Assert.Equal(new List<string> { "torso_skin", "tattoo" }, torso.Textures);
		Assert.Equal(new List<string> { "white", "white" }, torso.Colors);
		// A mask index is the slot plus 8 times the layer: Legs with layer 2 is Legs + 16.
		Assert.Equal(XMLData.Item.EnumEquipmentSlot.Legs + 2 * 8, (XMLData.Item.EnumEquipmentSlot)Assert.Single(torso.Masks).Index);
		Assert.Equal(0.5f, a.Dna.Values[Array.IndexOf(a.Dna.Names, "height")]);
		Assert.Equal(0.9f, a.Dna.Values[Array.IndexOf(a.Dna.Names, "muscle")]);
		// Loading the empty Preorder file leaves the bundle of the archetypes already loaded as
		// None.
		Assert.Equal(Archetype.ArchetypeBundle.None, a.BundleType);
		// Only the base file must hold archetypes.
		Assert.Throws<Exception>(() => ArchetypesFromXml.Load(new XmlFile("archetypes2"), Archetype.ArchetypeBundle.None));
	}

	[Fact]
	public void SaveWritesEachBundleAndLoadsBackTheSame()
	{
		string config = useScratchGameFolder();
		// Save overwrites this copy, not the repo file.
		File.Copy(Path.Combine(TestEnvironment.Root, "Data", "Config", "archetypes.xml"), Path.Combine(config, "archetypes.xml"));
		File.WriteAllText(Path.Combine(config, "archetypes2.xml"),
			"<archetypes><alt_hair name=\"Bald\" alt_overlay=\"scalp\"><part mesh=\"bald\"><texture name=\"scalp\" color=\"skin\"/></part></alt_hair>"
			+ "<archetype name=\"Preorder1\" male=\"false\" alt_hair_color=\"1,2,3\" type=\"player\" voice_set=\"nurse\"><expression blink_duration=\"0.25\"/></archetype></archetypes>");
		ArchetypesFromXml.Load(new XmlFile("archetypes"), Archetype.ArchetypeBundle.None);
		ArchetypesFromXml.Load(new XmlFile("archetypes2"), Archetype.ArchetypeBundle.Preorder);
		List<Archetype> all = Archetypes.Instance.GetArchetypeNames().ConvertAll(n => Archetypes.Instance.GetArchetype(n));
		List<string> before = all.ConvertAll(describe);

		// Both calls get every archetype; each file keeps only its own bundle, so the base file
		// reloads with three.
		ArchetypesFromXml.Save("archetypes", all);
		ArchetypesFromXml.Save("archetypes2", all);
		// Cleared so the reload starts empty, as the first load did.
		Archetypes.Instance = null;
		Archetypes.AltHairSlots.Clear();
		ArchetypesFromXml.Load(new XmlFile("archetypes"), Archetype.ArchetypeBundle.None);
		Assert.Equal(3, Archetypes.Instance.GetArchetypeNames().Count);
		ArchetypesFromXml.Load(new XmlFile("archetypes2"), Archetype.ArchetypeBundle.Preorder);

		// Every field describe covers, such as Preorder1's alt_hair_color of 1,2,3, survives the
		// round trip, in the same order.
		Assert.Equal(before, Archetypes.Instance.GetArchetypeNames().ConvertAll(n => describe(Archetypes.Instance.GetArchetype(n))));
		// Alt hair names are lower-cased: Bald is found as bald.
		Assert.Equal("scalp", Archetypes.AltHairSlots["bald"].AltOverlay);
		Assert.Equal("hair_under_hat", Archetypes.AltHairSlots["male_hair_long"].AltOverlay);
	}

	[Fact]
	public void SpawnedPlayerBuildsItsAvatarFromArchetypeAndProfile()
	{
		loadRepoFiles();
		EntityPlayerLocal player = (EntityPlayerLocal)world.SpawnEntity(EntityClass.FromString("playerMale"), Vector3.zero);
		EModelUMA model = (EModelUMA)player.emodel;
		UMAData umaData = model.umaDynamicAvatar.umaData;
		EngineLoop.RunFrames(2);

		Assert.Equal("HumanMale", umaData.umaRecipe.raceData.raceName);
		// Slots 0, 3, 5 and 8 are head, torso, legs and hair; the skin colour 225,185,160 is
		// BaseMale's, as the load test reads it.
		Assert.Equal("0:male_head(male_head_skin RGBA(225, 185, 160, 255),male_eyes RGBA(70, 110, 150, 255)) 3:male_torso(male_torso_skin RGBA(225, 185, 160, 255)) "
			+ "5:male_legs(male_legs_skin RGBA(225, 185, 160, 255)) 8:male_hair_short(male_hair_short RGBA(87, 57, 36, 255))", slotsOf(umaData));
		// BaseMale can be customised, so the DNA is the profile's.
		Assert.Same(player.playerProfile.Dna, umaData.umaRecipe.umaDna);
		Assert.False(umaData.dirty);
		Assert.Same(umaData.animator, umaData.GetComponent<Animator>());
		Assert.IsType<AvatarCharacterController>(model.avatarController);
		Assert.True(model.IsFPV);
		Transform body = model.GetModelTransform();
		Assert.Equal("player_maleRagdoll", body.name);
		Assert.Equal(24, body.gameObject.layer);
		Assert.NotNull(body.GetComponent<IKController>());
		Assert.Equal("E_BP_BipedRoot", body.FindInChilds("Position").tag);
		Assert.Contains(umaData, UMARenderTextureManager.Instance.Avatars);
		UMAExpressionPlayer expressions = umaData.animator.GetComponent<UMAExpressionPlayer>();
		Assert.True(expressions.enableBlinking);
		Assert.Equal(0.1f, expressions.Values[Array.IndexOf(ExpressionPlayer.PoseNames, "browsIn")]);

		// A rebuild waits a second, then takes the archetype as it is now; the character window's
		// listener coming and going leaves the model's own rebuild handling (a fresh expression player).
		XUiC_CharacterFrameWindow frame = new XUiC_CharacterFrameWindow();
		model.AddOnCharacterUpdatedListener(frame);
		model.RemoveOnCharacterUpdatedListener(frame);
		Archetypes.Instance.GetArchetype("BaseMale").HairColor = Color.red;
		model.BuildUMA();
		// At 60 frames a second, 30 frames are half a second, too soon for the rebuild; 70 frames
		// in all pass one second.
		EngineLoop.RunFrames(30);
		Assert.NotEqual(Color.red, umaData.GetSlot(8).GetOverlayList()[0].color);
		EngineLoop.RunFrames(40);
		Assert.Equal(Color.red, umaData.GetSlot(8).GetOverlayList()[0].color);
		Assert.NotSame(expressions, umaData.animator.GetComponent<UMAExpressionPlayer>());
		Assert.False(umaData.dirty);
	}

	[Fact]
	public void PlayerWithUnknownArchetypeFallsBackToBaseOfItsSexWithProfileColours()
	{
		loadRepoFiles();
		// Init is called directly rather than through SpawnEntity, so the player/Graphics/Model
		// hierarchy is built here by hand.
		GameObject go = new GameObject("player");
		GameObject graphics = new GameObject("Graphics");
		graphics.transform.SetParent(go.transform, false);
		new GameObject("Model").transform.SetParent(graphics.transform, false);
		EntityPlayer player = go.AddComponent<EntityPlayer>();
		world.Entities.Add(player);
		player.world = world;
		// A remote player is not first person, as the last assert checks.
		player.isEntityRemote = true;
		player.playerProfile = new PlayerProfile();
		player.playerProfile.Archetype = "Nobody";
		player.playerProfile.IsMale = false;
		player.playerProfile.SkinColor = Color.green;

		// The class is playerMale, but once Nobody is not found, the profile's sex picks the base
		// archetype.
		player.Init(EntityClass.FromString("playerMale"));
		EngineLoop.RunFrames(2);

		UMAData umaData = ((EModelUMA)player.emodel).umaDynamicAvatar.umaData;
		Assert.Equal("HumanFemale", umaData.umaRecipe.raceData.raceName);
		Assert.Equal("female_head", umaData.GetSlot(0).slotName);
		Assert.Equal(Color.green, umaData.GetSlot(0).GetOverlayList()[0].color);
		Assert.Equal(Color.black, umaData.GetSlot(8).GetOverlayList()[0].color);
		Assert.False(player.emodel.IsFPV);
	}

	[Fact]
	public void DedicatedServerGetsDummyControllerAndStillAnimators()
	{
		loadRepoFiles();
		// Set before the spawn, so the model is built for a dedicated server.
		GameManager.IsDedicatedServer = true;
		EntityPlayerLocal player = (EntityPlayerLocal)world.SpawnEntity(EntityClass.FromString("playerMale"), Vector3.zero);
		EngineLoop.RunFrames(2);

		Assert.IsType<AvatarControllerDummy>(player.emodel.avatarController);
		Assert.True(UMAGenerator.Instance.IsDedicatedServer);
		// The animator is kept but disabled.
		Assert.False(((EModelUMA)player.emodel).umaDynamicAvatar.umaData.animator.enabled);
	}

	[Fact]
	public void ZombieTakesItsClassArchetypeWithMasksOrARandomOne()
	{
		loadRepoFiles();
		Entity zombie = world.SpawnEntity(EntityClass.FromString("zombieFarmer"), Vector3.zero);
		// A hand-made class whose archetype Nobody does not exist; its zombie takes one of the
		// loaded archetypes at random, so only membership can be checked.
		EntityClass unknown = new EntityClass();
		unknown.entityClassName = "zombieUnknown";
		unknown.classname = typeof(EntityAlive);
		unknown.modelType = typeof(EModelZombieUMA);
		unknown.avatarControllerType = typeof(AvatarCharacterController);
		unknown.ArchetypeName = "Nobody";
		EntityClass.list[EntityClass.FromString("zombieUnknown")] = unknown;
		Entity other = world.SpawnEntity(EntityClass.FromString("zombieUnknown"), Vector3.zero);
		EngineLoop.RunFrames(2);

		EModelZombieUMA model = (EModelZombieUMA)zombie.emodel;
		Assert.Equal("zombie_maleRagdoll", model.GetModelTransform().name);
		// The straw hat masks the hair.
		Assert.Equal("0:male_head(zombie_head_skin RGBA(140, 150, 120, 255),male_eyes RGBA(200, 200, 150, 255)) 3:male_torso(zombie_torso_skin RGBA(140, 150, 120, 255)) "
			+ "5:male_legs(zombie_legs_skin RGBA(140, 150, 120, 255)) 11:overalls(overalls_torn RGBA(70, 90, 140, 255)) 16:hat_straw(hat_straw RGBA(255, 255, 255, 255))", slotsOf(model.umaData));
		// The model shares the archetype's DNA object rather than a copy, so changing it would
		// change the archetype.
		Assert.Same(Archetypes.Instance.GetArchetype("ZombieFarmer").Dna, model.umaData.umaRecipe.umaDna);
		Assert.True(model.umaData.myRenderer.updateWhenOffscreen);
		Assert.False(model.IsFPV);
		UMAData otherData = ((EModelZombieUMA)other.emodel).umaData;
		Assert.Contains(otherData.umaRecipe.umaDna, Archetypes.Instance.GetArchetypeNames().ConvertAll(n => Archetypes.Instance.GetArchetype(n).Dna));
		Assert.False(otherData.dirty);
	}

	[Fact]
	public void BuildUMATakesPreviewPartsAltHairAndGivenColoursWhenAsked()
	{
		loadRepoFiles();
		UMADynamicAvatar avatar = new GameObject("avatar").AddComponent<UMADynamicAvatar>();
		avatar.Initialize();
		Archetype male = Archetypes.Instance.GetArchetype("BaseMale");
		// Only preview parts are built here, and they hold just the shirt; the hair part, slot 8,
		// is added so the alt hair has a slot.
		male.PreviewSlots.Add(male.BaseSlots[1]);

		Archetypes.BuildUMA(male, avatar.umaData, SlotLibrary.Instance, OverlayLibrary.Instance, null, "Male_Hair_Long", true, true, Color.blue, Color.green, Color.red, null);

		// Male_Hair_Long finds male_hair_long's alt slot in any case, which adds hair_under_hat;
		// the given blue tints both hair overlays, while the shirt keeps its own colour.
		Assert.Equal("8:male_hair_long_short(male_hair_long_short RGBA(0, 0, 255, 255),hair_under_hat RGBA(0, 0, 255, 255)) 11:male_shirt(shirt_plain RGBA(200, 200, 200, 255))", slotsOf(avatar.umaData));
		// No frame has run since, so the data is still dirty.
		Assert.True(avatar.umaData.dirty);
		UnityEngine.Object.DestroyImmediate(avatar.gameObject);
	}
}
