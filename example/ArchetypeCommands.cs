// The `archetypes` command: loads the archetypes, saves a copy, spawns a player and a zombie as the game
// does and prints the recipes their avatar models were built from.
using System;
using System.Collections.Generic;
using System.IO;
using UMA;
using UnityEngine;

public static class ArchetypeCommands
{
	public static int RunArchetypes()
	{
		// Save writes under the game folder's Data/Config, so the game folder is a scratch copy.
		string game = Path.Combine(Utils.GetApplicationScratchPath(), "game");
		string config = Path.Combine(game, "Data", "Config");
		Directory.CreateDirectory(config);
		foreach (string file in Directory.GetFiles(Utils.GetGameDir("Data/Config"), "*.xml"))
		{
			File.Copy(file, Path.Combine(config, Path.GetFileName(file)), true);
		}
		Application.dataPath = Path.Combine(game, "Data");

		LoadArchetypes();
		List<Archetype> archetypes = Archetypes.Instance.GetArchetypeNames().ConvertAll(n => Archetypes.Instance.GetArchetype(n));
		foreach (Archetype a in archetypes)
		{
			PrintArchetype(a);
		}
		foreach (KeyValuePair<string, UMAAltSlot> alt in Archetypes.AltHairSlots)
		{
			Console.WriteLine("alt hair {0}: mesh {1}, overlay {2}", alt.Key, alt.Value.SlotData.Name, alt.Value.AltOverlay);
		}

		ArchetypesFromXml.Save("archetypes", archetypes);
		string saved = Path.Combine(config, "archetypes.xml");
		Archetypes.Instance = null;
		Archetypes.AltHairSlots.Clear();
		LoadArchetypes();
		Console.WriteLine("saved {0} ({1} bytes), loaded again: {2}", saved, new FileInfo(saved).Length, string.Join(", ", Archetypes.Instance.GetArchetypeNames()));

		// The scene's avatar library objects, as the engine loads them with the scene.
		new GameObject("UMA", typeof(UMAGenerator), typeof(SlotLibrary), typeof(OverlayLibrary), typeof(RaceLibrary));
		EntityClassesFromXml.Load(new XmlFile("entityclasses"));
		World world = new World();
		EntityPlayerLocal player = (EntityPlayerLocal)world.SpawnEntity(EntityClass.FromString("playerMale"), Vector3.zero);
		Entity zombie = world.SpawnEntity(EntityClass.FromString("zombieFarmer"), new Vector3(5f, 0f, 5f));
		EModelUMA playerModel = (EModelUMA)player.emodel;
		EModelZombieUMA zombieModel = (EModelZombieUMA)zombie.emodel;
		EngineLoop.RunUntil(() => playerModel.umaDynamicAvatar.umaData.umaRoot != null && zombieModel.umaData.umaRoot != null, 100);
		EngineLoop.RunFrames(2);
		PrintModel("player", playerModel, playerModel.umaDynamicAvatar.umaData);
		PrintModel("zombie", zombieModel, zombieModel.umaData);

		// A rebuild waits a second (60 frames), then fills the recipe again and the generator builds it.
		playerModel.BuildUMA();
		int frames = 0;
		EngineLoop.RunUntil(() => { frames++; return playerModel.umaDynamicAvatar.umaData.dirty; }, 200);
		EngineLoop.RunFrame();
		Console.WriteLine("player BuildUMA: recipe filled again after {0} frames, avatar rebuilt: {1}", frames - 1, !playerModel.umaDynamicAvatar.umaData.dirty);
		return 0;
	}

	// The base file, then the bundle files that are present.
	private static void LoadArchetypes()
	{
		ArchetypesFromXml.Load(new XmlFile("archetypes"), Archetype.ArchetypeBundle.None);
		Archetype.ArchetypeBundle[] bundles = { Archetype.ArchetypeBundle.Preorder, Archetype.ArchetypeBundle.DLC1, Archetype.ArchetypeBundle.DLC2, Archetype.ArchetypeBundle.DLC3 };
		for (int i = 0; i < bundles.Length; i++)
		{
			if (File.Exists(Utils.GetGameDir("Data/Config") + "/archetypes" + (i + 2) + ".xml"))
			{
				ArchetypesFromXml.Load(new XmlFile("archetypes" + (i + 2)), bundles[i]);
			}
		}
	}

	private static void PrintArchetype(Archetype _a)
	{
		Console.WriteLine("archetype {0}: {1}, {2}, customisable {3}, hair {4}, eyes {5}, skin {6}", _a.Name, _a.IsMale ? "male" : "female", _a.Type, _a.CanCustomize, Rgb(_a.HairColor), Rgb(_a.EyeColor), Rgb(_a.SkinColor));
		foreach (UMASlot s in _a.BaseSlots)
		{
			Console.WriteLine("  base {0}/{1} {2} [{3}]{4}", s.EquipmentSlot, s.EquipmentLayer, s.Name, Textures(s), s.Masks.Count > 0 ? " masks " + string.Join(",", s.Masks.ConvertAll(m => m.EquipmentSlot + "/" + m.EquipmentLayer)) : "");
		}
		foreach (UMASlot s in _a.PreviewSlots)
		{
			Console.WriteLine("  preview {0}/{1} {2} [{3}]", s.EquipmentSlot, s.EquipmentLayer, s.Name, Textures(s));
		}
		List<string> poses = new List<string>();
		foreach (KeyValuePair<string, float> pose in _a.ExpressionData.ExpressionValues)
		{
			if (pose.Value != 0f)
			{
				poses.Add(pose.Key + "=" + pose.Value);
			}
		}
		Console.WriteLine("  expression: blink {0} ({1}s, {2}-{3}s), saccades {4}, poses {5}", _a.ExpressionData.BlinkingEnabled, _a.ExpressionData.BlinkDuration, _a.ExpressionData.BlinkMinDelay, _a.ExpressionData.BlinkMaxDelay, _a.ExpressionData.SaccadesEnabled, string.Join(" ", poses));
		Console.WriteLine("  dna: {0}", Genes(_a.Dna));
	}

	private static void PrintModel(string _what, EModelStandard _model, UMAData _umaData)
	{
		Console.WriteLine("{0} model {1}: race {2}, avatar controller {3}", _what, _model.GetModelTransform().name, _umaData.umaRecipe.raceData.raceName, _model.avatarController.GetType().Name);
		for (int i = 0; i < _umaData.umaRecipe.slotDataList.Length; i++)
		{
			SlotData slot = _umaData.umaRecipe.slotDataList[i];
			if (slot != null)
			{
				Console.WriteLine("  slot {0,2} {1}: {2}", i, slot.slotName, string.Join(", ", slot.GetOverlayList().ConvertAll(o => o.overlayName + " " + Rgb(o.color))));
			}
		}
		Console.WriteLine("  dna: {0}", Genes(_umaData.umaRecipe.umaDna));
	}

	private static string Textures(UMASlot _s)
	{
		List<string> list = new List<string>();
		for (int i = 0; i < _s.Textures.Count; i++)
		{
			list.Add(_s.Textures[i] + " " + (i < _s.Colors.Count ? _s.Colors[i] : ""));
		}
		return string.Join(", ", list);
	}

	private static string Genes(UMADnaHumanoid _dna)
	{
		List<string> list = new List<string>();
		for (int i = 0; i < _dna.Count; i++)
		{
			if (_dna.Values[i] != 0.5f)
			{
				list.Add(_dna.Names[i] + "=" + _dna.Values[i].ToCultureInvariantString());
			}
		}
		return list.Count == 0 ? "all 0.5" : string.Join(" ", list) + " (others 0.5)";
	}

	private static string Rgb(Color _c)
	{
		Color32 c = _c;
		return c.r + "," + c.g + "," + c.b;
	}
}
