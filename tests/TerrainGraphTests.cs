using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using LibNoise;
using UnityEngine;
using Xunit;

public class TerrainGraphTests
{
	public TerrainGraphTests()
	{
		TestEnvironment.UseRepoData();
		PreviewNodeSmall.ProcessingPreview = null;
	}

	private static void Connect(XNode.Node _from, XNode.Node _to, string _input)
	{
		_from.GetOutputPort("Output").Connect(_to.GetInputPort(_input));
	}

	private static Color32[] Render(PreviewNodeSmall _preview)
	{
		Assert.True(EngineLoop.RunUntil(() => !_preview.IsRendering && _preview.PreviewTexture != null, 100000));
		return _preview.PreviewTexture.GetPixels32();
	}

	private static RWGTerrainRuleGraph NewGraph()
	{
		return ScriptableObject.CreateInstance<RWGTerrainRuleGraph>();
	}

	// seed -> perlin -> preview
	private static Color32[] PerlinPreview(string _seed, Action<PerlinNoiseNode, PreviewNodeSmall> _edit = null)
	{
		RWGTerrainRuleGraph graph = NewGraph();
		SeedInputNode seed = graph.AddNode<SeedInputNode>();
		seed.Seed = _seed;
		PerlinNoiseNode perlin = graph.AddNode<PerlinNoiseNode>();
		perlin.Frequency = 0.001f;
		perlin.Octaves = 3;
		perlin.Lacunarity = 2;
		PreviewNodeSmall preview = graph.AddNode<PreviewNodeSmall>();
		preview.PreviewTextureSize = 16;
		Connect(seed, perlin, "Seed");
		Connect(perlin, preview, "Input");
		Color32[] pixels = Render(preview);
		if (_edit != null)
		{
			_edit(perlin, preview);
			pixels = Render(preview);
		}
		return pixels;
	}

	[Fact]
	public void PreviewFollowsFieldEditsAndTheSeed()
	{
		Color32[] first = PerlinPreview("alpha");
		Assert.Equal(first, PerlinPreview("alpha"));
		Assert.NotEqual(first, PerlinPreview("beta"));
		Color32[] edited = PerlinPreview("alpha", (perlin, preview) =>
		{
			perlin.Frequency = 0.004f;
			perlin.OnValueChange();
		});
		Assert.NotEqual(first, edited);
		Color32[] updatedAll = PerlinPreview("alpha", (perlin, preview) =>
		{
			perlin.Frequency = 0.004f;
			((RWGTerrainRuleGraph)perlin.graph).UpdateValues();
		});
		Assert.Equal(edited, updatedAll);
	}

	[Fact]
	public void NewLinkUpdatesEveryNodeTheOutputFeeds()
	{
		RWGTerrainRuleGraph graph = NewGraph();
		SeedInputNode seed = graph.AddNode<SeedInputNode>();
		SpheresNode spheres = graph.AddNode<SpheresNode>();
		spheres.Frequency = 0.01f;
		TurbulenceNode first = graph.AddNode<TurbulenceNode>();
		TurbulenceNode second = graph.AddNode<TurbulenceNode>();
		foreach (TurbulenceNode turbulence in new[] { first, second })
		{
			turbulence.Power = 200;
			turbulence.Frequency = 0.01f;
			Connect(spheres, turbulence, "SourceModule");
			Connect(seed, turbulence, "Seed");
		}
		seed.Seed = "changed";
		Connect(seed, graph.AddNode<PerlinNoiseNode>(), "Seed");
		Assert.Equal(first.GetGenerator().GetValue(517.3, 0, 301.7), second.GetGenerator().GetValue(517.3, 0, 301.7));
	}

	private static void AbandonGraph()
	{
		NewGraph();
	}

	[Fact]
	public void FinalizingAnOlderGraphKeepsTheNewestInstance()
	{
		System.Threading.Thread thread = new System.Threading.Thread(AbandonGraph);
		thread.Start();
		thread.Join();
		RWGTerrainRuleGraph newest = NewGraph();
		GC.Collect();
		GC.WaitForPendingFinalizers();
		Assert.Same(newest, RWGTerrainRuleGraph.Instance);
	}

	[Fact]
	public void UnconnectedInputsLeaveThePreviewEmpty()
	{
		RWGTerrainRuleGraph graph = NewGraph();
		PreviewNodeSmall lonely = graph.AddNode<PreviewNodeSmall>();
		AddModifierNode add = graph.AddNode<AddModifierNode>();
		PreviewNodeSmall halfFed = graph.AddNode<PreviewNodeSmall>();
		Connect(graph.AddNode<SpheresNode>(), add, "SourceModule1");
		Connect(add, halfFed, "Input");
		graph.UpdateValues();
		EngineLoop.RunFrames(3);
		Assert.Null(add.GetGenerator());
		Assert.Null(lonely.PreviewTexture);
		Assert.Null(halfFed.PreviewTexture);
		Assert.False(halfFed.IsRendering);
	}

	[Fact]
	public void SeedStringReachesEverySeededNode()
	{
		RWGTerrainRuleGraph graph = NewGraph();
		SeedInputNode seed = graph.AddNode<SeedInputNode>();
		ConstantModifierNode constant = graph.AddNode<ConstantModifierNode>();
		SpheresNode spheres = graph.AddNode<SpheresNode>();
		spheres.Frequency = 0.01f;
		TurbulenceNode turbulence = graph.AddNode<TurbulenceNode>();
		turbulence.Power = 200;
		turbulence.Frequency = 0.01f;
		FastTurbulenceNode fastTurbulence = graph.AddNode<FastTurbulenceNode>();
		fastTurbulence.Power = 200;
		fastTurbulence.Frequency = 0.01f;
		Connect(spheres, turbulence, "SourceModule");
		Connect(spheres, fastTurbulence, "SourceModule");
		NoiseFromStampNode stamp = graph.AddNode<NoiseFromStampNode>();
		stamp.AddStampName("blob");
		stamp.AddStampName("ramp");
		List<BaseLibNoiseModuleNode> seeded = new List<BaseLibNoiseModuleNode>
		{
			graph.AddNode<PerlinNoiseNode>(), graph.AddNode<BillowNode>(), graph.AddNode<RidgedMultiNode>(),
			graph.AddNode<FastNoiseNode>(), graph.AddNode<FastBillowNode>(), graph.AddNode<FastRidgedMultiNode>(),
			graph.AddNode<VoronoiNode>(), turbulence, fastTurbulence, stamp
		};
		foreach (BaseLibNoiseModuleNode node in seeded)
		{
			Connect(seed, node, "Seed");
		}
		Func<BaseLibNoiseModuleNode, string> sample = node =>
		{
			string s = "";
			for (int i = 0; i < 16; i++)
			{
				s += node.GetGenerator().GetValue(i * 517.3, 0, i * 301.7).ToString("0.####") + " ";
			}
			return s;
		};
		Dictionary<BaseLibNoiseModuleNode, HashSet<string>> outputs = new Dictionary<BaseLibNoiseModuleNode, HashSet<string>>();
		foreach (string s in new[] { "one", "two", "three", "four", "five" })
		{
			seed.Seed = s;
			seed.OnValueChange();
			foreach (BaseLibNoiseModuleNode node in seeded)
			{
				if (!outputs.ContainsKey(node))
				{
					outputs[node] = new HashSet<string>();
				}
				outputs[node].Add(sample(node));
			}
		}
		foreach (BaseLibNoiseModuleNode node in seeded)
		{
			Assert.True(outputs[node].Count > 1, node.GetType().Name + " gave the same values for every seed");
		}
	}

	[Fact]
	public void PngOutputWritesItsInputAtItsSize()
	{
		RWGTerrainRuleGraph graph = NewGraph();
		ConstantModifierNode constant = graph.AddNode<ConstantModifierNode>();
		constant.Value = 0.5f;
		PNGOutputNode png = graph.AddNode<PNGOutputNode>();
		png.FileName = "png_test";
		Connect(constant, png, "Input");
		Render(png);
		string path = Path.Combine(Utils.GetApplicationScratchPath(), "png_test.png");
		Texture2D read = new Texture2D(1, 1);
		read.LoadImage(File.ReadAllBytes(path));
		Assert.Equal(8192, read.width);
		Assert.Equal(8192, read.height);
		Assert.Equal(191, read.GetPixels32()[4000 + 100 * 8192].r);
	}

	[Fact]
	public void XmlExportWritesEachModuleOnceBeforeItsUsers()
	{
		RWGTerrainRuleGraph graph = NewGraph();
		graph.Name = "exported";
		graph.BaseHeight = 42;
		graph.WaterLevel = 21;
		PerlinNoiseNode perlin = graph.AddNode<PerlinNoiseNode>();
		perlin.SeedAdditive = 5;
		ScaleBiasModifierNode scaleBias = graph.AddNode<ScaleBiasModifierNode>();
		scaleBias.Scale = 2;
		MultiplyModifierNode multiply = graph.AddNode<MultiplyModifierNode>();
		Connect(perlin, scaleBias, "SourceModule");
		Connect(perlin, multiply, "SourceModule1");
		Connect(scaleBias, multiply, "SourceModule2");
		XMLOutputNode output = graph.AddNode<XMLOutputNode>();
		output.FileName = "xml_test";
		Connect(multiply, output, "Input");
		string first = File.ReadAllText(output.ExportXML());
		Assert.Equal(first, File.ReadAllText(output.ExportXML()));

		XmlDocument doc = new XmlDocument();
		doc.LoadXml(first);
		XmlElement generator = (XmlElement)doc.DocumentElement.SelectSingleNode("terrain_generators/terrain_generator");
		Assert.Equal("exported", generator.GetAttribute("name"));
		Assert.Equal("42", generator.GetAttribute("base_height"));
		Assert.Equal("21", generator.GetAttribute("water_level"));
		List<string> names = new List<string>();
		foreach (XmlElement module in generator.SelectNodes("module"))
		{
			foreach (XmlElement property in module.SelectNodes("property"))
			{
				if (property.GetAttribute("name").StartsWith("sourceModule"))
				{
					Assert.Contains(property.GetAttribute("value"), names);
				}
			}
			names.Add(module.GetAttribute("name"));
		}
		Assert.Equal(new[] { "Perlin", "ScaleBiasOutput", "Multiply" }, Array.ConvertAll(names.ToArray(), n => ((XmlElement)generator.SelectSingleNode("module[@name='" + n + "']")).GetAttribute("type")));
		Assert.Equal("5", ((XmlElement)generator.SelectSingleNode("module[@type='Perlin']")).GetAttribute("seed_additive"));
		Assert.Equal(names[2], ((XmlElement)generator.SelectSingleNode("output")).GetAttribute("module"));

		// A splat mapper with only G and B names each channel, so they keep their slots.
		SplatMapperNode splat = graph.AddNode<SplatMapperNode>();
		Connect(perlin, splat, "SourceModuleG");
		Connect(scaleBias, splat, "SourceModuleB");
		Connect(splat, output, "Input");
		doc.Load(output.ExportXML());
		XmlNode splatModule = doc.SelectSingleNode("//module[@type='SplatMapper']");
		Assert.Equal(names[0], ((XmlElement)splatModule.SelectSingleNode("property[@name='sourceModuleG']")).GetAttribute("value"));
		Assert.Equal(names[1], ((XmlElement)splatModule.SelectSingleNode("property[@name='sourceModuleB']")).GetAttribute("value"));
	}

	// seed -> stamp with placement ranges -> preview; then a blur, a stamp, and the preview redrawn
	private static Color32[] StampPreview(string _seed, float _frequency, Action<SeedInputNode, NoiseFromStampNode> _edit = null)
	{
		RWGTerrainRuleGraph graph = NewGraph();
		SeedInputNode seed = graph.AddNode<SeedInputNode>();
		seed.Seed = _seed;
		NoiseFromStampNode stamp = graph.AddNode<NoiseFromStampNode>();
		stamp.Frequency = _frequency;
		stamp.MinScale = 0.6f;
		stamp.MaxScale = 1.4f;
		stamp.MinOffsetX = -0.1f;
		stamp.MaxOffsetX = 0.1f;
		stamp.MaxRotation = 360;
		PreviewNodeSmall preview = graph.AddNode<PreviewNodeSmall>();
		preview.PreviewTextureSize = 16;
		Connect(seed, stamp, "Seed");
		Connect(stamp, preview, "Input");
		Render(preview);
		stamp.BlurRadius = 3;
		stamp.AddStampName("blob");
		preview.UpdateValues();
		Color32[] pixels = Render(preview);
		if (_edit != null)
		{
			_edit(seed, stamp);
			pixels = Render(preview);
		}
		return pixels;
	}

	[Fact]
	public void StampPreviewAfterSeedAndFieldEditsEqualsAFreshNode()
	{
		Color32[] fresh = StampPreview("b", 3);
		Assert.NotEqual(StampPreview("a", 3), fresh);
		Assert.Equal(fresh, StampPreview("a", 2, (seed, stamp) =>
		{
			seed.Seed = "b";
			seed.OnValueChange();
			// The next edit waits for this render: its workers sample the module that the edit changes.
			EngineLoop.RunUntil(() => PreviewNodeSmall.ProcessingPreview == null, 100000);
			stamp.Frequency = 3;
			stamp.OnValueChange();
		}));
	}

	[Fact]
	public void StampBlurWithoutAStampAndOnEachFreshBiomeMap()
	{
		NoiseFromStampNode stamp = NewGraph().AddNode<NoiseFromStampNode>();
		stamp.BlurRadius = 3;
		stamp.OnValueChange();
		Assert.Equal(0, stamp.GetGenerator().GetValue(4096, 0, 4096));

		// Reinitialised, the biome map is blurred as the first time.
		BiomeStamp biomes = new BiomeStamp { BlurRadius = 2 };
		Func<int, double> init = _seed =>
		{
			biomes.SetSeed(_seed);
			biomes.InitNoCoroutine(true);
			double sum = 0;
			for (int i = 0; i < 4096; i++)
			{
				sum += biomes.GetValue(i % 64 * 128, 0, i / 64 * 128);
			}
			return sum;
		};
		Assert.Equal(init(1), init(1));
	}

	[Fact]
	public void StampsLoadReloadAndEveryListedStampIsPicked()
	{
		RWGTerrainRuleGraph graph = NewGraph();
		graph.Init();
		Assert.Equal(new[] { "blob", "ramp" }, new SortedSet<string>(StampManager.AllStamps.Keys));
		float[,] blob = StampManager.AllStamps["blob"].Data;
		Assert.Equal(blob.GetLength(0), blob.GetLength(1));
		Assert.True(blob[32, 32] > 0.99f && blob[0, 0] == 0f);

		SeedInputNode seed = graph.AddNode<SeedInputNode>();
		NoiseFromStampNode stamp = graph.AddNode<NoiseFromStampNode>();
		stamp.AddStampName("blob");
		stamp.AddStampName("ramp");
		Connect(seed, stamp, "Seed");
		// With Frequency 1 one stamp covers the world: at the centre the blob is 1 and the ramp 0.5;
		// in the middle of the far edge the ramp is still 0.5 and the blob 0.
		HashSet<string> picked = new HashSet<string>();
		for (int i = 0; i < 20; i++)
		{
			seed.Seed = "seed" + i;
			seed.OnValueChange();
			double centre = stamp.GetGenerator().GetValue(4096, 0, 4096);
			double edge = stamp.GetGenerator().GetValue(4096, 0, 8100);
			picked.Add(edge > 0.4 ? "ramp" : (centre > 0.9 ? "blob" : "?"));
		}
		Assert.Equal(new SortedSet<string> { "blob", "ramp" }, new SortedSet<string>(picked));

		graph.Cleanup();
		Assert.Null(StampManager.AllStamps);
		graph.ReloadStamps();
		Assert.Equal(2, StampManager.AllStamps.Count);
	}
}
