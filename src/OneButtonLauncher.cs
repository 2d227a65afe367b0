/*
 * Exports a playable world folder built from the graph's terrain, biome and optional splat
 * modules. ExportData refreshes the input fields and recreates the NodeEditorPreview folder under
 * the user data folder. It then queues saveTerrainData as a task whose completion delegate writes
 * prefabs, water, spawns, map info, the TTW file and a radiation map. saveTerrainData splits the
 * world into a 3x3 grid of blocks and queues one sampling task per block, plus one splat task per
 * block when any splat module is set. These tasks write into shared flat arrays and atomic
 * counters, and the method spins until the pending count reaches zero before it writes the
 * heightmap and the PNGs. GetProcessingText reads the same counters and timer to report progress.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using XNode;

public class OneButtonLauncher : BaseRWGNode
{
	[Input(ShowBackingValue.Unconnected, ConnectionType.Override), Tooltip("Total world size")]
	public int WorldSize = 8192;
	[Input(ShowBackingValue.Always, ConnectionType.Override), Tooltip("Module to use for creating preview.")]
	public BaseLibNoiseModuleNode TerrainModule;
	[Input(ShowBackingValue.Always, ConnectionType.Override), Tooltip("Module to use for creating preview.")]
	public BaseLibNoiseModuleNode BiomeModule;
	[Input(ShowBackingValue.Always, ConnectionType.Override), Tooltip("Module to use for creating preview.")]
	public SplatMapperNode Splat1Module;
	[Input(ShowBackingValue.Always, ConnectionType.Override), Tooltip("Module to use for creating preview.")]
	public SplatMapperNode Splat2Module;
	[Input(ShowBackingValue.Always, ConnectionType.Override), Tooltip("Module to use for creating preview.")]
	public SplatMapperNode Splat3Module;
	[Tooltip("Water level in meters")]
	public int WaterLevelGlobal = -1;
	private DynamicPrefabDecorator PrefabDecorator = new DynamicPrefabDecorator();
	private Texture2D BiomeMap;
	private Texture2D RadiationMap;
	private Texture2D Splat1;
	private Texture2D Splat2;
	private Texture2D Splat3;
	private List<WaterInfo> WaterSources = new List<WaterInfo>();
	private List<WorldGenerationEngine.GenerationRules.PlayerSpawn> PlayerSpawns = new List<WorldGenerationEngine.GenerationRules.PlayerSpawn>();
	/// <summary>
	/// Flat row-major buffers indexed x + z * WorldSize; the block tasks write them, and they are
	/// read once every task has finished.
	/// </summary>
	private float[] heightDataCopy;
	private Color32[] biomeDataCopy;
	private Color32[] splat1DataCopy;
	private Color32[] splat2DataCopy;
	private Color32[] splat3DataCopy;
	/// <summary>
	/// Drives the elapsed and remaining times; it is restarted for each export and stopped by the
	/// final save delegate.
	/// </summary>
	private MicroStopwatch processTimer = new MicroStopwatch(ensureHighResolution: false);
	private bool processing;
	/// <summary>
	/// Number of queued block tasks still running; each task decrements it once, and
	/// saveTerrainData waits for zero.
	/// </summary>
	private int blocksToProcess;
	/// <summary>
	/// Progress units, one per cell per pass; starting at 1 keeps the percentage at 0 before any
	/// export.
	/// </summary>
	private int totalSize = 1;
	/// <summary>
	/// Incremented once per processed cell by the block tasks.
	/// </summary>
	private int currentComplete;

	public override void UpdateValues()
	{
		// Connected module inputs keep the connected node cast to the expected type, so a node of
		// another type leaves the field null.
		foreach (NodePort input in Inputs)
		{
			if (input.Connection != null)
			{
				if (input.fieldName == "WorldSize")
				{
					// The cast unboxes the port value, so the connected output must supply
					// a boxed int or the cast throws.
					WorldSize = (int)input.Connection.node.GetValue(input.Connection);
				}
				else if (input.fieldName == "TerrainModule")
				{
					TerrainModule = input.Connection.node as BaseLibNoiseModuleNode;
				}
				else if (input.fieldName == "BiomeModule")
				{
					BiomeModule = input.Connection.node as BaseLibNoiseModuleNode;
				}
				else if (input.fieldName == "Splat1Module")
				{
					Splat1Module = input.Connection.node as SplatMapperNode;
				}
				else if (input.fieldName == "Splat2Module")
				{
					Splat2Module = input.Connection.node as SplatMapperNode;
				}
				else if (input.fieldName == "Splat3Module")
				{
					Splat3Module = input.Connection.node as SplatMapperNode;
				}
			}
		}
	}

	public string GetProcessingText()
	{
		// A zero world size leaves nothing to report.
		if (WorldSize * WorldSize == 0)
		{
			return "";
		}
		float elapsedSeconds = (float)processTimer.Elapsed.TotalSeconds;
		float percent = (float)currentComplete / totalSize * 100f;
		// Remaining time extrapolates the elapsed rate linearly, e.g. 30 s at 25% gives 30 / 25 *
		// 75 = 90 s left.
		float secondsLeft = elapsedSeconds / percent * (100f - percent);
		// Each time field is clamped at zero and shows zero until the timer has counted some time.
		return string.Format("{0}%\n[{1}m {2}s elapsed]\n[{3}m {4}s left]", Mathf.FloorToInt(percent), Mathf.Max(0, (elapsedSeconds > 0f) ? Mathf.FloorToInt(elapsedSeconds / 60f) : 0), Mathf.Max(0, (elapsedSeconds > 0f) ? Mathf.FloorToInt(elapsedSeconds % 60f) : 0), Mathf.Max(0, (elapsedSeconds > 0f) ? Mathf.FloorToInt(secondsLeft / 60f) : 0), Mathf.Max(0, (elapsedSeconds > 0f) ? Mathf.FloorToInt(secondsLeft % 60f) : 0));
	}

	[ContextMenu("Export Data and start game")]
	public void ExportData()
	{
		// Refreshes the fields from connected ports before anything reads them.
		UpdateValues();
		// One unit per cell; saveTerrainData doubles this when splat maps are also computed.
		totalSize = WorldSize * WorldSize;
		currentComplete = 0;
		WaterSources = new List<WaterInfo>();
		// Terrain and biome modules are both required; without either, the export stops before the
		// folder is touched.
		if (TerrainModule == null || TerrainModule.GetGenerator() == null || BiomeModule == null || BiomeModule.GetGenerator() == null)
		{
			return;
		}
		string worldPath = GamePrefs.GetString(EnumGamePrefs.UserDataFolder) + "/GeneratedWorlds/NodeEditorPreview";
		// Deleting and recreating the folder keeps files from an earlier export from remaining.
		if (Directory.Exists(worldPath))
		{
			Directory.Delete(worldPath, recursive: true);
		}
		Directory.CreateDirectory(worldPath);
		processTimer.ResetAndRestart();
		processing = true;
		ThreadManager.RunCoroutineSync(WorldStaticData.LoadAllXmlsCo());
		// Textures are created before the task is queued, because Unity only allows texture
		// objects to be created on its main thread.
		BiomeMap = new Texture2D(WorldSize, WorldSize);
		Splat1 = new Texture2D(WorldSize, WorldSize, TextureFormat.RGBA32, mipChain: false);
		Splat2 = new Texture2D(WorldSize, WorldSize, TextureFormat.RGBA32, mipChain: false);
		Splat3 = new Texture2D(WorldSize, WorldSize, TextureFormat.RGBA32, mipChain: false);
		// The first delegate does the terrain work; the last one writes the remaining files and
		// then clears processing and stops the timer.
		ThreadManager.AddSingleTask(delegate
		{
			saveTerrainData(worldPath);
		}, null, delegate
		{
			savePrefabData(worldPath);
			saveWaterSources(worldPath);
			savePlayerSpawns(worldPath);
			saveDynamicProperties(worldPath);
			saveTTWFile(worldPath);
			saveRadiationData(worldPath);
			processing = false;
			processTimer.Stop();
		});
	}

	private void saveTerrainData(string _worldPath)
	{
		// The world is split into blockCount x blockCount blocks, each sampled by its own task.
		int blockCount = 3;
		LibNoise.IModule terrainModule = TerrainModule.GetGenerator();
		LibNoise.IModule biomeModule = BiomeModule.GetGenerator();
		WorldGenerationEngine.Input.SplatMapper splat1Module = Splat1Module != null ? (Splat1Module.GetGenerator() as WorldGenerationEngine.Input.SplatMapper) : null;
		WorldGenerationEngine.Input.SplatMapper splat2Module = Splat2Module != null ? (Splat2Module.GetGenerator() as WorldGenerationEngine.Input.SplatMapper) : null;
		WorldGenerationEngine.Input.SplatMapper splat3Module = Splat3Module != null ? (Splat3Module.GetGenerator() as WorldGenerationEngine.Input.SplatMapper) : null;
		heightDataCopy = new float[WorldSize * WorldSize];
		biomeDataCopy = new Color32[WorldSize * WorldSize];
		splat1DataCopy = new Color32[WorldSize * WorldSize];
		splat2DataCopy = new Color32[WorldSize * WorldSize];
		splat3DataCopy = new Color32[WorldSize * WorldSize];
		// Integer division leaves a remainder, e.g. 8192 / 3 = 2730, with 2 cells over.
		int blockSize = WorldSize / blockCount;
		int blockSizeX = blockSize;
		int blockSizeY = blockSize;
		int columnCounter = 0;
		int rowCounter = 0;
		blocksToProcess = blockCount * blockCount;
		if (splat1Module != null || splat2Module != null || splat3Module != null)
		{
			// With any splat module, each block gets a second task, so the pending count and the
			// progress total both double.
			blocksToProcess *= 2;
			totalSize *= 2;
		}
		for (int i = 0; i < WorldSize; i += blockSizeY)
		{
			rowCounter++;
			for (int j = 0; j < WorldSize; j += blockSizeX)
			{
				columnCounter++;
				if (columnCounter == blockCount)
				{
					// On reaching the third column or row, the size is widened to the cells left,
					// e.g. 8192 - 5460 = 2732.
					blockSizeX = WorldSize - j;
				}
				if (rowCounter == blockCount)
				{
					blockSizeY = WorldSize - i;
				}
				// Each task gets its own block corner as the task parameter; blockSizeX and
				// blockSizeY are captured locals, read when the task runs.
				ThreadManager.AddSingleTask(delegate(ThreadManager.TaskInfo _taskInfo)
				{
					Vector2i blockStart = (Vector2i)_taskInfo.parameter;
					// Task-local lists, so a cell adds at most one water source and the shared
					// list is touched only once per task.
					List<Vector2i> visitedCells = new List<Vector2i>();
					List<WaterInfo> waterInfos = new List<WaterInfo>();
					for (int z = blockStart.y; z < blockStart.y + blockSizeY; z++)
					{
						for (int x = blockStart.x; x < blockStart.x + blockSizeX; x++)
						{
							// A block can reach past the world edge, so cells beyond WorldSize are
							// skipped.
							if (x >= WorldSize || z >= WorldSize)
							{
								continue;
							}
							heightDataCopy[x + z * WorldSize] = Mathf.Max(4f, Mathf.Clamp01((float)terrainModule.GetValue(x, 0.0, z)) * 255f);
							// The biome value is cast to a byte key; keys missing from
							// PreviewNodeBiome.BiomeColors show as red.
							byte key = (byte)biomeModule.GetValue(x, 0.0, z);
							if (PreviewNodeBiome.BiomeColors.ContainsKey(key))
							{
								biomeDataCopy[x + z * WorldSize] = PreviewNodeBiome.BiomeColors[key];
							}
							else
							{
								biomeDataCopy[x + z * WorldSize] = Color.red;
							}
							// Splats are cleared here so maps stay clear when the splat pass does
							// not run; when it runs, it alone writes them (it runs alongside).
							if (splat1Module == null && splat2Module == null && splat3Module == null)
							{
								splat1DataCopy[x + z * WorldSize] = Color.clear;
								splat2DataCopy[x + z * WorldSize] = Color.clear;
								splat3DataCopy[x + z * WorldSize] = Color.clear;
							}
							// Integer division already floors non-negative x, e.g. x = 19 gives
							// cell 2.
							int gridX = Mathf.FloorToInt(x / 8);
							int gridZ = Mathf.FloorToInt(z / 8);
							// Water positions are centred on the world, e.g. cell 2 on an 8192
							// world gives x = 16 - 4096 = -4080.
							Vector3i waterPos = new Vector3i(gridX * 8 - WorldSize / 2, WaterLevelGlobal, gridZ * 8 - WorldSize / 2);
							// Only a cell's corner sample decides, e.g. height 10 at (16, 24) with
							// WaterLevelGlobal 12 adds one source for cell (2, 3).
							if (x % 8 == 0 && z % 8 == 0 && heightDataCopy[x + z * WorldSize] <= WaterLevelGlobal && !visitedCells.Contains(new Vector2i(gridX, gridZ)))
							{
								// The bounds reach 16 units on each side of the source.
								waterInfos.Add(new WaterInfo
								{
									pos = waterPos,
									minX = waterPos.x - 16,
									minZ = waterPos.z - 16,
									maxX = waterPos.x + 16,
									maxZ = waterPos.z + 16
								});
								visitedCells.Add(new Vector2i(gridX, gridZ));
							}
							// Counter increments come from several threads at once, so each
							// one is atomic.
							System.Threading.Interlocked.Increment(ref currentComplete);
						}
					}
					System.Threading.Interlocked.Decrement(ref blocksToProcess);
					// WaterSources is shared by all block tasks, so each task merges its local
					// list under a lock on the list.
					lock (WaterSources)
					{
						WaterSources.AddRange(waterInfos);
					}
				}, new Vector2i(j, i));
				if (splat1Module == null && splat2Module == null && splat3Module == null)
				{
					continue;
				}
				// The splat task covers the same block but writes only the splat arrays, so it
				// never writes where the sampling task does.
				ThreadManager.AddSingleTask(delegate(ThreadManager.TaskInfo _taskInfo)
				{
					Vector2i blockStart = (Vector2i)_taskInfo.parameter;
					for (int z = blockStart.y; z < blockStart.y + blockSizeY; z++)
					{
						for (int x = blockStart.x; x < blockStart.x + blockSizeX; x++)
						{
							if (x < WorldSize && z < WorldSize)
							{
								if (splat1Module != null)
								{
									splat1DataCopy[x + z * WorldSize] = splat1Module.GetColor(x, z);
								}
								if (splat2Module != null)
								{
									splat2DataCopy[x + z * WorldSize] = splat2Module.GetColor(x, z);
								}
								if (splat3Module != null)
								{
									splat3DataCopy[x + z * WorldSize] = splat3Module.GetColor(x, z);
								}
								// Counted once per in-bounds cell, matching the doubled total.
								System.Threading.Interlocked.Increment(ref currentComplete);
							}
						}
					}
					System.Threading.Interlocked.Decrement(ref blocksToProcess);
				}, new Vector2i(j, i));
			}
		}
		// Busy-waits until every queued task has decremented the count; Volatile.Read makes each
		// check read the current value.
		do
		{
		}
		while (System.Threading.Volatile.Read(ref blocksToProcess) > 0);
		Utils.SaveHeightMapRAW(_worldPath + "/dtm.raw", heightDataCopy, 65520);
		// Pixel uploads and PNG encoding use Unity texture calls, so they run directly only on the
		// main thread and are otherwise queued to it.
		if (ThreadManager.IsMainThread())
		{
			BiomeMap.SetPixels32(biomeDataCopy);
			Splat1.SetPixels32(splat1DataCopy);
			Splat2.SetPixels32(splat2DataCopy);
			Splat3.SetPixels32(splat3DataCopy);
			BiomeMap.Apply();
			Splat1.Apply();
			Splat2.Apply();
			Splat3.Apply();
			File.WriteAllBytes(_worldPath + "/biomes.png", BiomeMap.EncodeToPNG());
			File.WriteAllBytes(_worldPath + "/splat1.png", Splat1.EncodeToPNG());
			File.WriteAllBytes(_worldPath + "/splat2.png", Splat2.EncodeToPNG());
			File.WriteAllBytes(_worldPath + "/splat3.png", Splat3.EncodeToPNG());
		}
		else
		{
			ThreadManager.AddSingleTaskMainThread("silent_exportPNG", delegate
			{
				BiomeMap.SetPixels32(biomeDataCopy);
				Splat1.SetPixels32(splat1DataCopy);
				Splat2.SetPixels32(splat2DataCopy);
				Splat3.SetPixels32(splat3DataCopy);
				BiomeMap.Apply();
				Splat1.Apply();
				Splat2.Apply();
				Splat3.Apply();
				File.WriteAllBytes(_worldPath + "/biomes.png", BiomeMap.EncodeToPNG());
				File.WriteAllBytes(_worldPath + "/splat1.png", Splat1.EncodeToPNG());
				File.WriteAllBytes(_worldPath + "/splat2.png", Splat2.EncodeToPNG());
				File.WriteAllBytes(_worldPath + "/splat3.png", Splat3.EncodeToPNG());
			});
		}
	}

	private void savePrefabData(string _worldPath)
	{
		PrefabDecorator.Save(_worldPath);
	}

	private void saveWaterSources(string _worldPath)
	{
		// Overwrites water_info.xml with one Water element per collected source.
		using (StreamWriter streamWriter = new StreamWriter(_worldPath + "/water_info.xml"))
		{
			streamWriter.WriteLine("<WaterSources>");
			if (WaterSources != null)
			{
				for (int i = 0; i < WaterSources.Count; i++)
				{
					WaterInfo waterInfo = WaterSources[i];
					string line = "    <Water pos=\"" + waterInfo.pos.x + ", " + waterInfo.pos.y + ", " + waterInfo.pos.z + "\"";
					// A bound is written only when it is nonzero, so a bound of exactly 0 is left
					// out, e.g. a source at x = -16 has maxX = 0 and gets no maxx attribute.
					if (waterInfo.minX != 0)
					{
						line = line + " minx=\"" + waterInfo.minX + "\"";
					}
					if (waterInfo.maxX != 0)
					{
						line = line + " maxx=\"" + waterInfo.maxX + "\"";
					}
					if (waterInfo.minZ != 0)
					{
						line = line + " minz=\"" + waterInfo.minZ + "\"";
					}
					if (waterInfo.maxZ != 0)
					{
						line = line + " maxz=\"" + waterInfo.maxZ + "\"";
					}
					line += "/>";
					streamWriter.WriteLine(line);
				}
			}
			streamWriter.WriteLine("</WaterSources>");
		}
	}

	private void savePlayerSpawns(string _worldPath)
	{
		using (StreamWriter streamWriter = new StreamWriter(_worldPath + "/spawnpoints.xml"))
		{
			streamWriter.WriteLine("<spawnpoints>");
			if (PlayerSpawns != null)
			{
				for (int i = 0; i < PlayerSpawns.Count; i++)
				{
					WorldGenerationEngine.GenerationRules.PlayerSpawn playerSpawn = PlayerSpawns[i];
					// Spawn x and z are shifted by half the world size into centred coordinates,
					// e.g. x 5000 on an 8192 world becomes 904.
					streamWriter.WriteLine($"    <spawnpoint position=\"{(playerSpawn.Position.x - WorldSize / 2f).ToCultureInvariantString()},{playerSpawn.Position.y.ToCultureInvariantString()},{(playerSpawn.Position.z - WorldSize / 2f).ToCultureInvariantString()}\" rotation=\"0,{playerSpawn.Rotation},0\"/>");
				}
			}
			streamWriter.WriteLine("</spawnpoints>");
		}
	}

	private void saveDynamicProperties(string _worldPath)
	{
		// Every value is fixed except HeightMapSize, e.g. "8192,8192".
		DynamicProperties dynamicProperties = new DynamicProperties();
		dynamicProperties.Values["Scale"] = "1";
		dynamicProperties.Values["HeightMapSize"] = $"{WorldSize},{WorldSize}";
		dynamicProperties.Values["Modes"] = "Survival,SurvivalSP,SurvivalMP,Creative";
		dynamicProperties.Values["FixedWaterLevel"] = "false";
		dynamicProperties.Values["RandomGeneratedWorld"] = "true";
		dynamicProperties.Save("MapInfo", _worldPath, "map_info");
	}

	private void saveTTWFile(string _worldPath)
	{
		GameUtils.CreateRWGCountMainTTWFile(_worldPath, EnumChunkProviderId.ChunkDataDriven);
	}

	private void saveRadiationData(string _worldPath)
	{
		// One radiation pixel per 16 world units, e.g. 512x512 for an 8192 world.
		RadiationMap = new Texture2D(Mathf.FloorToInt(WorldSize / 16f), Mathf.FloorToInt(WorldSize / 16f), TextureFormat.RGBA32, mipChain: false);
		for (int i = 0; i < RadiationMap.width; i++)
		{
			for (int j = 0; j < RadiationMap.height; j++)
			{
				// Border pixels are red and interior pixels black, which gives a one-pixel red
				// ring around the map.
				if (i == 0 || i == RadiationMap.width - 1 || j == 0 || j == RadiationMap.height - 1)
				{
					RadiationMap.SetPixel(i, j, new Color(1f, 0f, 0f));
				}
				else
				{
					RadiationMap.SetPixel(i, j, new Color(0f, 0f, 0f));
				}
			}
		}
		File.WriteAllBytes(_worldPath + "/radiation.png", RadiationMap.EncodeToPNG());
	}

	private void saveSplatMap3Data(string _worldPath)
	{
		Texture2D splatMap = new Texture2D(WorldSize, WorldSize, TextureFormat.RGBA32, mipChain: false);
		for (int i = 0; i < splatMap.width; i++)
		{
			for (int j = 0; j < splatMap.height; j++)
			{
				splatMap.SetPixel(i, j, new Color(0f, 0f, 0f, 0f));
			}
		}
		File.WriteAllBytes(_worldPath + "/splat3.png", splatMap.EncodeToPNG());
	}
}
