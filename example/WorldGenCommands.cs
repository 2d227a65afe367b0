// The world generator's commands: the dedicated server's launch generating a world from a seed
// and a size.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GenerationManager = WorldGenerationEngine.GenerationManager;
using GenerationRules = WorldGenerationEngine.GenerationRules;

public static class WorldGenCommands
{
	// worldgen <seed> <size>: sets the prefs a dedicated server starts with, creates GameManager as
	// the engine does and runs frames until the world is written.
	public static int RunWorldGen(string[] _args)
	{
		string seed = _args.Length > 1 ? _args[1] : "example";
		// int.Parse throws on a size that is not a number.
		int size = _args.Length > 2 ? int.Parse(_args[2]) : 2048;
		string userData = Path.Combine(Path.GetTempPath(), "worldgen-userdata");
		string worldPath = userData + "/GeneratedWorlds/" + GenerationRules.GetGeneratedWorldName(seed, size);
		// An earlier run's folder is removed, so the files listed at the end come only from this
		// run.
		if (Directory.Exists(worldPath))
		{
			Directory.Delete(worldPath, true);
		}
		// The prefs and the server flag are set before GameManager is created, because the
		// component starts from them.
		GamePrefs.Set(EnumGamePrefs.UserDataFolder, userData);
		GamePrefs.Set(EnumGamePrefs.WorldGenSeed, seed);
		GamePrefs.Set(EnumGamePrefs.WorldGenSize, size);
		GameManager.IsDedicatedServer = true;

		List<string> towns = new List<string>();
		Logger.Main.LogCallbacks += (_msg, _trace, _type) =>
		{
			// Only log lines holding " Population: " are kept, with the text after " INF ". If "
			// INF " is missing, IndexOf gives -1 and the substring starts at index 4.
			int i = _msg.IndexOf(" Population: ");
			if (i >= 0)
			{
				// The callback can run on threads other than the one that reads towns at the end.
				lock (towns)
				{
					towns.Add(_msg.Substring(_msg.IndexOf(" INF ") + 5));
				}
			}
		};

		DateTime start = DateTime.Now;
		new GameObject("GameManager").AddComponent<GameManager>();
		int lots = 0, wilderness = 0, roads = 0;
		// The counts are taken whenever POIs are ready and paths exist, so the values printed are
		// those from the last frame before the map was ready to load. int.MaxValue puts no
		// practical limit on the frames.
		bool done = EngineLoop.RunUntil(() =>
		{
			GenerationManager gm = GenerationManager.Instance;
			if (GenerationManager.POIsReady && gm != null && gm.paths != null)
			{
				lots = gm.lots.Count;
				wilderness = gm.wildernessPOIs.Count;
				roads = gm.paths.Count;
			}
			return GenerationManager.IsMapReadyToLoad;
		}, int.MaxValue);
		if (!done)
		{
			Console.WriteLine("world generation did not finish");
			return 1;
		}
		Console.WriteLine("--- world: " + worldPath + " (" + (int)(DateTime.Now - start).TotalSeconds + " s)");
		foreach (string file in Directory.GetFiles(worldPath))
		{
			Console.WriteLine("  " + Path.GetFileName(file) + " " + new FileInfo(file).Length + " bytes");
		}
		Console.WriteLine("towns: " + towns.Count);
		foreach (string town in towns)
		{
			Console.WriteLine("  " + town);
		}
		Console.WriteLine("lots: " + lots + " (wilderness " + wilderness + "), roads: " + roads + ", spawns: " + countLines(worldPath + "/spawnpoints.xml", "<spawnpoint "));
		return 0;
	}

	private static int countLines(string _path, string _text)
	{
		// Counts lines, not occurrences: two matches on one line count once.
		int count = 0;
		foreach (string line in File.ReadAllLines(_path))
		{
			if (line.Contains(_text))
			{
				count++;
			}
		}
		return count;
	}

	// graphterrain <seed>: builds a node graph as the editor does, ships it in the engine's
	// Resources, samples it as the rules' GraphAsset terrain, then exports it with its XML output
	// node and reads that back through the rules loader.
	public static int RunGraphTerrain(string[] _args)
	{
		int seed = _args.Length > 1 ? _args[1].GetHashCode() : 1234;
		RWGTerrainRuleGraph graph = ScriptableObject.CreateInstance<RWGTerrainRuleGraph>();
		graph.Name = "graph_hills";
		graph.BaseHeight = 40;
		graph.WaterLevel = 30;
		SeedInputNode seedNode = graph.AddNode<SeedInputNode>();
		FastNoiseNode noise = graph.AddNode<FastNoiseNode>();
		noise.Frequency = 0.004f;
		noise.SeedAdditive = 3;
		seedNode.GetOutputPort("Output").Connect(noise.GetInputPort("Seed"));
		RotateInputModifierNode rotate = graph.AddNode<RotateInputModifierNode>();
		rotate.Angle = new Vector3(0f, 22.5f, 0f);
		noise.GetOutputPort("Output").Connect(rotate.GetInputPort("SourceModule"));
		GenerationManagerOutputNode output = graph.AddNode<GenerationManagerOutputNode>();
		rotate.GetOutputPort("Output").Connect(output.GetInputPort("Module"));
		XMLOutputNode xml = graph.AddNode<XMLOutputNode>();
		xml.FileName = "graph_hills";
		rotate.GetOutputPort("Output").Connect(xml.GetInputPort("Input"));
		// The graph is put under this Resources key before the rules are reset and loaded below.
		Resources.assets["Resources/TerrainGraphs/graph_hills"] = graph;

		WorldStaticData.Reset("rwgmixer");
		WorldGenerationEngine.Input.TGMCustom fromGraph = WorldGenerationEngine.Input.WorldGenerationRules.Instance.TerrainGenerators["graph_terrain"];
		fromGraph.WorldSize = 4096;
		fromGraph.SetSeed(seed);
		Console.WriteLine("GraphAsset terrain \"graph_terrain\" with seed " + Mathf.Abs(seed) + " (noise seed " + ((LibNoise.FastNoiseBasis)noise.GetGenerator()).Seed + "):");
		for (int i = 0; i < 5; i++)
		{
			Console.WriteLine("  height at ({0}, {1}): {2}", i * 500, i * 300, fromGraph.GetValue(i * 500, i * 300).ToCultureInvariantString());
		}

		string path = xml.ExportXML();
		// RunCoroutineSync runs the loader to its end, so the read-back generator exists on the
		// next line.
		ThreadManager.RunCoroutineSync(WorldGenerationEngine.Input.RulesFromXml.Load(new XmlFile(Path.GetDirectoryName(path), Path.GetFileName(path))));
		WorldGenerationEngine.Input.TGMCustom loaded = WorldGenerationEngine.Input.WorldGenerationRules.Instance.TerrainGenerators["graph_hills"];
		loaded.SetSeed(seed);
		Console.WriteLine("exported " + path + ", read back: base height " + loaded.BaseHeight + ", water level " + loaded.WaterLevel);
		for (int i = 0; i < 5; i++)
		{
			// The built graph and the read-back output module are sampled at the same points so
			// the two columns can be compared.
			Console.WriteLine("  value at ({0}, {1}): graph {2}, read back {3}", i * 500, i * 300, rotate.GetGenerator().GetValue(i * 500, 0, i * 300).ToString(System.Globalization.CultureInfo.InvariantCulture), loaded.OutputModule.GetValue(i * 500, 0, i * 300).ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		return 0;
	}
}
