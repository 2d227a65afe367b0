// The node tool's world jobs, with the example playing the editor: it builds the graph, connects
// the nodes and presses their context-menu buttons, then runs frames until the job is done.
using System;
using System.IO;
using UnityEngine;
using XNode;
using Socket = WorldGenerationEngine.Socket;

public static class NodeWorldCommands
{
	private static void Connect(Node _from, Node _to, string _input)
	{
		_from.GetOutputPort("Output").Connect(_to.GetInputPort(_input));
	}

	// seed -> perlin -> scale/bias (0..1 heights); seed -> voronoi -> biome mapper; ridged and
	// perlin -> splat mapper
	private static ScaleBiasModifierNode AddTerrain(RWGTerrainRuleGraph _graph, string _seed)
	{
		SeedInputNode seed = _graph.AddNode<SeedInputNode>();
		seed.Seed = _seed;
		PerlinNoiseNode perlin = _graph.AddNode<PerlinNoiseNode>();
		perlin.Frequency = 0.004f;
		perlin.Octaves = 4;
		perlin.Lacunarity = 2f;
		Connect(seed, perlin, "Seed");
		ScaleBiasModifierNode terrain = _graph.AddNode<ScaleBiasModifierNode>();
		terrain.Scale = 0.5f;
		terrain.Bias = 0.5f;
		Connect(perlin, terrain, "SourceModule");
		return terrain;
	}

	// export-preview [size]: OneButtonLauncher's "Export Data and start game" writes the preview
	// world under a temporary user data folder; first with no terrain connected (nothing written).
	public static int RunExportPreview(string[] _args)
	{
		int size = _args.Length > 1 ? int.Parse(_args[1]) : 512;
		string userData = Path.Combine(Path.GetTempPath(), "export-preview-userdata");
		GamePrefs.Set(EnumGamePrefs.UserDataFolder, userData);
		string worldPath = userData + "/GeneratedWorlds/NodeEditorPreview";
		if (Directory.Exists(worldPath))
		{
			Directory.Delete(worldPath, true);
		}

		RWGTerrainRuleGraph graph = ScriptableObject.CreateInstance<RWGTerrainRuleGraph>();
		OneButtonLauncher launcher = graph.AddNode<OneButtonLauncher>();
		launcher.WorldSize = size;
		launcher.WaterLevelGlobal = 100;
		launcher.ExportData();
		Console.WriteLine("no terrain connected: " + (Directory.Exists(worldPath) ? "written" : "nothing written"));

		ScaleBiasModifierNode terrain = AddTerrain(graph, "preview");
		Connect(terrain, launcher, "TerrainModule");
		VoronoiNode voronoi = graph.AddNode<VoronoiNode>();
		voronoi.Frequency = 0.01f;
		voronoi.SeedAdditive = 3;
		BiomeMapperNode biomes = graph.AddNode<BiomeMapperNode>();
		biomes.BiomeRanges = new[]
		{
			new BiomeMapperNode.BiomeRange { ID = BiomeMapperNode.BiomeIDs.Snow, Range = new Vector2(-9f, -0.6f) },
			new BiomeMapperNode.BiomeRange { ID = BiomeMapperNode.BiomeIDs.PineForest, Range = new Vector2(-0.6f, 0f) },
			new BiomeMapperNode.BiomeRange { ID = BiomeMapperNode.BiomeIDs.Desert, Range = new Vector2(0f, 0.4f) },
			new BiomeMapperNode.BiomeRange { ID = BiomeMapperNode.BiomeIDs.Wasteland, Range = new Vector2(0.4f, 0.7f) },
			new BiomeMapperNode.BiomeRange { ID = BiomeMapperNode.BiomeIDs.BurntForest, Range = new Vector2(0.7f, 9f) }
		};
		Connect(voronoi, biomes, "SourceModule");
		Connect(biomes, launcher, "BiomeModule");
		RidgedMultiNode ridged = graph.AddNode<RidgedMultiNode>();
		ridged.Frequency = 0.01f;
		ridged.Octaves = 3;
		ridged.Lacunarity = 2f;
		SplatMapperNode splat = graph.AddNode<SplatMapperNode>();
		Connect(ridged, splat, "SourceModuleR");
		Connect(terrain, splat, "SourceModuleG");
		Connect(splat, launcher, "Splat1Module");

		DateTime start = DateTime.Now;
		launcher.ExportData();
		// GetProcessingText's first line is the percentage; one reading per ten percent is printed.
		int tens = -1;
		bool done = EngineLoop.RunUntil(() =>
		{
			string text = launcher.GetProcessingText();
			int percent = int.Parse(text.Split('%')[0]);
			if (percent / 10 != tens)
			{
				tens = percent / 10;
				Console.WriteLine("progress: " + text.Replace("\n", " "));
			}
			return File.Exists(worldPath + "/radiation.png");
		});
		if (!done)
		{
			Console.WriteLine("export did not finish");
			return 1;
		}
		Console.WriteLine("--- " + worldPath + " (" + (DateTime.Now - start).TotalSeconds.ToString("0.0") + " s)");
		foreach (string file in Directory.GetFiles(worldPath))
		{
			Console.WriteLine("  " + Path.GetFileName(file) + " " + new FileInfo(file).Length + " bytes");
		}
		Console.WriteLine(File.ReadAllText(worldPath + "/map_info.xml").Trim());
		string[] water = File.ReadAllLines(worldPath + "/water_info.xml");
		Console.WriteLine("water sources: " + (water.Length - 2) + (water.Length > 2 ? ", first:" + water[1] : ""));
		return 0;
	}

	// road-test: a socket grid fed by the terrain, a road asked for before the grid is filled, then
	// "Update Socket Terrain Data" and the road test laying a highway between two positions.
	public static int RunRoadTest(string[] _args)
	{
		RWGTerrainRuleGraph graph = ScriptableObject.CreateInstance<RWGTerrainRuleGraph>();
		ScaleBiasModifierNode terrain = AddTerrain(graph, "roads");
		SocketGridNode grid = graph.AddNode<SocketGridNode>();
		grid.WorldSize = 512;
		Connect(terrain, grid, "TerrainInput");
		RoadCreationTestNode road = graph.AddNode<RoadCreationTestNode>();
		road.StartPosition = new Vector2(40f, 40f);
		road.EndPosition = new Vector2(460f, 300f);
		road.CreateRoad = true;
		Connect(grid, road, "Module");
		Console.WriteLine("road asked for before the grid is filled: grid filled " + grid.HasData + ", road still asked for " + road.CreateRoad);

		grid.UpdateSocketData();
		Console.WriteLine("grid: " + grid.SocketData.GetLength(0) + "x" + grid.SocketData.GetLength(1) + " sockets, height at (40, 40) " + grid.GetSocketByWorldPosition(40, 40).Height.ToString("0.0") + ", at (460, 300) " + grid.GetSocketByWorldPosition(460, 300).Height.ToString("0.0"));
		road.OnValueChange();
		Console.WriteLine("road laid: CreateRoad now " + road.CreateRoad);
		print(grid);
		return 0;
	}

	// The grid with the road: H highway, . flat enough ground, # where the height changes by 4 or
	// more to the next socket.
	private static void print(SocketGridNode _grid)
	{
		int n = _grid.SocketData.GetLength(0);
		int count = 0;
		for (int y = n - 1; y >= 0; y -= 2)
		{
			char[] row = new char[n / 2];
			for (int x = 0; x < n; x += 2)
			{
				Socket socket = _grid.GetSocketByGridPos(x, y);
				Socket next = _grid.GetSocketByGridPos(x + 1, y);
				char c = next != null && Mathf.Abs(socket.Height - next.Height) >= 4f ? '#' : '.';
				for (int i = 0; i < 4; i++)
				{
					if (_grid.GetSocketByGridPos(x + i % 2, y - i / 2) is Socket s && s.HasFlag(Socket.TypeFlags.Highway))
					{
						c = 'H';
					}
				}
				row[x / 2] = c;
			}
			Console.WriteLine("  " + new string(row));
		}
		for (int x = 0; x < n; x++)
		{
			for (int y = 0; y < n; y++)
			{
				if (_grid.SocketData[x, y].HasFlag(Socket.TypeFlags.Road))
				{
					count++;
				}
			}
		}
		Console.WriteLine("sockets flagged road and highway: " + count);
	}
}
