using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using LibNoise;
using UnityEngine;
using XNode;
using Xunit;
using Socket = WorldGenerationEngine.Socket;

public class NodeWorldTests
{
	public NodeWorldTests()
	{
		TestEnvironment.UseRepoData();
	}

	private static void Connect(Node _from, Node _to, string _input)
	{
		_from.GetOutputPort("Output").Connect(_to.GetInputPort(_input));
	}

	// seed -> perlin -> scale/bias: heights between 0 and 1
	private static ScaleBiasModifierNode AddTerrain(RWGTerrainRuleGraph _graph, float _frequency)
	{
		SeedInputNode seed = _graph.AddNode<SeedInputNode>();
		seed.Seed = "nodeworld";
		PerlinNoiseNode perlin = _graph.AddNode<PerlinNoiseNode>();
		perlin.Frequency = _frequency;
		perlin.Octaves = 3;
		perlin.Lacunarity = 2f;
		Connect(seed, perlin, "Seed");
		ScaleBiasModifierNode terrain = _graph.AddNode<ScaleBiasModifierNode>();
		terrain.Scale = 0.5f;
		terrain.Bias = 0.5f;
		Connect(perlin, terrain, "SourceModule");
		return terrain;
	}

	private static Color32[] ReadPng(string _path)
	{
		Texture2D tex = new Texture2D(2, 2);
		Assert.True(tex.LoadImage(File.ReadAllBytes(_path)));
		return tex.GetPixels32();
	}

	[Fact]
	public void ExportDataWritesThePreviewWorldFromTheGraph()
	{
		const int size = 96;
		string userData = Path.Combine(TestEnvironment.Scratch, "export-preview");
		// Pointing the user data folder at scratch keeps the export inside the test's own
		// directory.
		GamePrefs.Set(EnumGamePrefs.UserDataFolder, userData);
		string worldPath = userData + "/GeneratedWorlds/NodeEditorPreview";
		RWGTerrainRuleGraph graph = ScriptableObject.CreateInstance<RWGTerrainRuleGraph>();
		OneButtonLauncher launcher = graph.AddNode<OneButtonLauncher>();
		launcher.WorldSize = size;
		launcher.WaterLevelGlobal = 110;

		// No terrain connected: nothing is written.
		launcher.ExportData();
		Assert.False(Directory.Exists(worldPath));

		ScaleBiasModifierNode terrain = AddTerrain(graph, 0.01f);
		Connect(terrain, launcher, "TerrainModule");
		// Terrain but no biomes: nothing is written either.
		launcher.ExportData();
		Assert.False(Directory.Exists(worldPath));
		VoronoiNode voronoi = graph.AddNode<VoronoiNode>();
		voronoi.Frequency = 0.03f;
		BiomeMapperNode biomes = graph.AddNode<BiomeMapperNode>();
		// The ranges run without gaps from -9 to 9, so every voronoi value maps to one of the
		// three ids.
		biomes.BiomeRanges = new[]
		{
			new BiomeMapperNode.BiomeRange { ID = BiomeMapperNode.BiomeIDs.Snow, Range = new Vector2(-9f, -0.3f) },
			new BiomeMapperNode.BiomeRange { ID = BiomeMapperNode.BiomeIDs.Desert, Range = new Vector2(-0.3f, 0.3f) },
			new BiomeMapperNode.BiomeRange { ID = BiomeMapperNode.BiomeIDs.Invalid, Range = new Vector2(0.3f, 9f) }
		};
		Connect(voronoi, biomes, "SourceModule");
		Connect(biomes, launcher, "BiomeModule");
		SplatMapperNode splat = graph.AddNode<SplatMapperNode>();
		Connect(terrain, splat, "SourceModuleG");
		Connect(splat, launcher, "Splat2Module");

		launcher.ExportData();
		// radiation.png serves as the sign that the export finished, waited for up to 100000
		// frames.
		Assert.True(EngineLoop.RunUntil(() => File.Exists(worldPath + "/radiation.png"), 100000));
		// Every cell counts once in each pass, though the blocks run at once.
		Assert.StartsWith("100%", launcher.GetProcessingText());
		foreach (string file in new[] { "dtm.raw", "biomes.png", "splat1.png", "splat2.png", "splat3.png", "prefabs.xml", "water_info.xml", "spawnpoints.xml", "map_info.xml", "main.ttw" })
		{
			Assert.True(File.Exists(worldPath + "/" + file), file);
		}

		IModule heights = terrain.GetGenerator();
		IModule biomeIds = biomes.GetGenerator();
		byte[] raw = File.ReadAllBytes(worldPath + "/dtm.raw");
		// Two bytes per cell: 96 * 96 * 2 = 18432.
		Assert.Equal(size * size * 2, raw.Length);
		Color32[] biomeMap = ReadPng(worldPath + "/biomes.png");
		Color32[] splat1 = ReadPng(worldPath + "/splat1.png");
		Color32[] splat2 = ReadPng(worldPath + "/splat2.png");
		HashSet<string> colours = new HashSet<string>();
		int water = 0;
		for (int z = 0; z < size; z++)
		{
			for (int x = 0; x < size; x++)
			{
				int i = x + z * size;
				// Heights below 4 are raised to 4. A height of 0.5 gives 127.5 and is stored as
				// round(127.5 / 255 * 65520) = 32760.
				float height = Mathf.Max(4f, Mathf.Clamp01((float)heights.GetValue(x, 0.0, z)) * 255f);
				Assert.Equal(Mathf.RoundToInt(height / 255f * 65520), BitConverter.ToUInt16(raw, i * 2));
				// Biome 0 has no colour and is painted red.
				byte id = (byte)biomeIds.GetValue(x, 0.0, z);
				Color32 expected = id == 0 ? (Color32)Color.red : PreviewNodeBiome.BiomeColors[id];
				Assert.Equal(expected, biomeMap[i]);
				colours.Add(expected.ToString());
				Assert.Equal(0, splat1[i].a);
				Assert.Equal((Color32)new Color(0f, (float)heights.GetValue(x, 0.0, z), 0f, 0f), splat2[i]);
				// Water is sampled every 8 cells, which gives 12 * 12 = 144 points. Some must be
				// at or below the level of 110 and some above it.
				if (x % 8 == 0 && z % 8 == 0 && height <= 110f)
				{
					water++;
				}
			}
		}
		Assert.Equal(3, colours.Count);
		Assert.True(water > 0 && water < (size / 8) * (size / 8), "water " + water);
		string[] waterLines = File.ReadAllLines(worldPath + "/water_info.xml");
		// The file has one entry per water point plus two lines around them.
		Assert.Equal(water, waterLines.Length - 2);
		Assert.Contains(", 110, ", waterLines[1]);
		Assert.Contains("HeightMapSize\" value=\"96,96\"", File.ReadAllText(worldPath + "/map_info.xml"));
		Color32[] radiation = ReadPng(worldPath + "/radiation.png");
		// A 6 * 6 image of 36 pixels. Pixel 0 is a corner and pixel 7 is at (1,1).
		Assert.Equal(36, radiation.Length);
		Assert.Equal(new Color32(255, 0, 0, 255), radiation[0]);
		Assert.Equal(new Color32(0, 0, 0, 255), radiation[7]);
	}

	[Fact]
	public void RoadTestLaysARoadOverTheFilledSocketGrid()
	{
		RWGTerrainRuleGraph graph = ScriptableObject.CreateInstance<RWGTerrainRuleGraph>();
		ScaleBiasModifierNode terrain = AddTerrain(graph, 0.003f);
		SocketGridNode grid = graph.AddNode<SocketGridNode>();
		grid.WorldSize = 256;
		Connect(terrain, grid, "TerrainInput");
		RoadCreationTestNode road = graph.AddNode<RoadCreationTestNode>();
		road.StartPosition = new Vector2(20f, 20f);
		road.EndPosition = new Vector2(230f, 100f);
		road.CreateRoad = true;
		// A road asked for before the grid is filled waits for it.
		Connect(grid, road, "Module");
		Assert.False(grid.HasData);
		Assert.True(road.CreateRoad);

		grid.UpdateSocketData();
		// The 256-wide world is cut into 32 sockets per side, 8 cells each.
		Assert.Equal(32, grid.SocketData.GetLength(0));
		IModule heights = terrain.GetGenerator();
		float sum = 0f;
		for (int x = 40; x < 48; x++)
		{
			for (int z = 16; z < 24; z++)
			{
				sum += Mathf.Max(4f, Mathf.Clamp01((float)heights.GetValue(x, 0.0, z)) * 255f);
			}
		}
		// The socket at world (43,20) is grid (5,2). Its height is the mean of the 64 cells in x
		// 40..47, z 16..23.
		Assert.Equal(sum / 64f, grid.GetSocketByWorldPosition(43, 20).Height, 3);
		Assert.Same(grid.GetSocketByGridPos(5, 2), grid.GetSocketByWorldPosition(43, 20));
		// Filling the grid also sets the generation rules' height data to the full world size.
		Assert.Equal(256, WorldGenerationEngine.GenerationRules.Instance.HeightData.GetLength(0));

		road.OnValueChange();
		// CreateRoad is cleared once the road is laid, so it acts only once per request.
		Assert.False(road.CreateRoad);
		List<Socket> first = flagged(grid);
		// World (20,20) is socket (2,2) and (230,100) is socket (28,12).
		Assert.Contains(grid.GetSocketByGridPos(2, 2), first);
		Assert.Contains(grid.GetSocketByGridPos(28, 12), first);
		Assert.All(first, _s => Assert.True(_s.HasFlag(Socket.TypeFlags.Highway)));

		// A new request clears the old road first.
		road.EndPosition = new Vector2(20f, 230f);
		road.CreateRoad = true;
		road.OnValueChange();
		List<Socket> second = flagged(grid);
		// World (20,230) is socket (2,28).
		Assert.Contains(grid.GetSocketByGridPos(2, 28), second);
		Assert.DoesNotContain(grid.GetSocketByGridPos(28, 12), second);
		Assert.False(grid.GetSocketByGridPos(28, 12).HasFlag(Socket.TypeFlags.Highway));
	}

	private static List<Socket> flagged(SocketGridNode _grid)
	{
		List<Socket> list = new List<Socket>();
		foreach (Socket socket in _grid.SocketData)
		{
			if (socket.HasFlag(Socket.TypeFlags.Road))
			{
				list.Add(socket);
			}
		}
		return list;
	}

	[Fact]
	public void TasksRunAtOnceWhileTheyWaitOnEachOther()
	{
		// Each task waits until all have started: they must all be running at once, more than the
		// system pool's threads on a small machine.
		const int count = 12;
		CountdownEvent started = new CountdownEvent(count);
		CountdownEvent ended = new CountdownEvent(count);
		int waitedOk = 0;
		for (int i = 0; i < count; i++)
		{
			ThreadManager.AddSingleTask(delegate
			{
				started.Signal();
				// A task whose wait runs out after 2 seconds is not counted, so fewer than 12
				// means the tasks did not all run at once.
				if (started.Wait(2000))
				{
					Interlocked.Increment(ref waitedOk);
				}
				ended.Signal();
			});
		}
		Assert.True(ended.Wait(10000));
		Assert.Equal(count, waitedOk);
	}
}
