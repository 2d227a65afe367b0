// The node-graph tool's jobs, with the example playing the editor: it creates the graph and its
// nodes, connects ports, edits fields and runs frames until the previews are rendered.
using System;
using System.IO;
using LibNoise;
using UnityEngine;

public static class TerrainGraphCommands
{
	/// <summary>
	/// Keeps the graph and each of its nodes so that commands can edit fields and attach further
	/// nodes after building.
	/// </summary>
	private class Graph
	{
		public RWGTerrainRuleGraph graph;
		public SeedInputNode seed;
		public PerlinNoiseNode perlin;
		public RidgedMultiNode ridged;
		public VoronoiNode voronoi;
		public BlendModifierNode blend;
		public ScaleBiasModifierNode scaleBias;
		public ClampModifierNode clamp;
	}

	// seed -> perlin, ridged, voronoi; blend(perlin, ridged by voronoi) -> scale/bias -> clamp
	private static Graph BuildGraph(string _seed)
	{
		// Builds the chain: the seed feeds perlin, ridged and voronoi; blend mixes perlin and
		// ridged by voronoi; then scale/bias, then clamp.
		Graph g = new Graph();
		g.graph = ScriptableObject.CreateInstance<RWGTerrainRuleGraph>();
		g.graph.name = "ExampleGraph";
		g.graph.Name = "example_terrain";
		g.graph.BaseHeight = 40;
		g.graph.WaterLevel = 30;
		g.seed = g.graph.AddNode<SeedInputNode>();
		g.seed.Seed = _seed;
		g.perlin = g.graph.AddNode<PerlinNoiseNode>();
		g.perlin.Frequency = 0.0008f;
		g.perlin.Octaves = 5;
		g.perlin.Lacunarity = 2f;
		g.ridged = g.graph.AddNode<RidgedMultiNode>();
		g.ridged.Frequency = 0.0005f;
		g.ridged.Octaves = 4;
		g.ridged.Lacunarity = 2f;
		g.ridged.SeedAdditive = 7;
		g.voronoi = g.graph.AddNode<VoronoiNode>();
		g.voronoi.Frequency = 0.0004f;
		g.voronoi.SeedAdditive = 3;
		g.blend = g.graph.AddNode<BlendModifierNode>();
		g.blend.LowerBound = -0.5f;
		g.blend.UpperBound = 0.5f;
		g.blend.SmoothStep = true;
		g.scaleBias = g.graph.AddNode<ScaleBiasModifierNode>();
		g.scaleBias.Scale = 0.8f;
		g.scaleBias.Bias = 0.1f;
		g.clamp = g.graph.AddNode<ClampModifierNode>();
		g.clamp.LowerBound = -1f;
		g.clamp.UpperBound = 1f;
		Connect(g.seed, "Output", g.perlin, "Seed");
		Connect(g.seed, "Output", g.ridged, "Seed");
		Connect(g.seed, "Output", g.voronoi, "Seed");
		Connect(g.perlin, "Output", g.blend, "LowerBoundModule");
		Connect(g.ridged, "Output", g.blend, "UpperBoundModule");
		Connect(g.voronoi, "Output", g.blend, "ControlModule");
		Connect(g.blend, "Output", g.scaleBias, "SourceModule");
		Connect(g.scaleBias, "Output", g.clamp, "SourceModule");
		return g;
	}

	private static void Connect(XNode.Node _from, string _output, XNode.Node _to, string _input)
	{
		// Ports are looked up by name. XNode returns null for an unknown name, so a misspelled
		// port fails here with a NullReferenceException.
		_from.GetOutputPort(_output).Connect(_to.GetInputPort(_input));
	}

	private static T AddPreview<T>(Graph _g, int _size) where T : PreviewNodeSmall
	{
		T preview = _g.graph.AddNode<T>();
		preview.PreviewTextureSize = _size;
		// Every preview reads the clamp node, which is the end of the chain.
		Connect(_g.clamp, "Output", preview, "Input");
		return preview;
	}

	private static bool Render(PreviewNodeSmall _preview)
	{
		// Needs both conditions: not rendering and a texture present. It returns false if the loop
		// stops before that happens.
		return EngineLoop.RunUntil(() => !_preview.IsRendering && _preview.PreviewTexture != null);
	}

	private static string Checksum(Texture2D _tex)
	{
		// FNV-1a with the 32-bit offset basis and prime, over the red byte of each pixel only.
		// Changes to green, blue or alpha leave the sum unchanged.
		uint sum = 2166136261u;
		foreach (Color32 c in _tex.GetPixels32())
		{
			sum = (sum ^ c.r) * 16777619u;
		}
		return sum.ToString("x8");
	}

	private static void PrintPreview(string _title, PreviewNodeSmall _preview)
	{
		Texture2D tex = _preview.PreviewTexture;
		Console.WriteLine("{0}: {1}x{2} preview, checksum {3}", _title, tex.width, tex.height, Checksum(tex));
		// Samples 8 rows from the top down and 16 columns. A 64x64 texture gives rows 63, 55, ...,
		// 7 and columns 0, 4, ..., 60. The texture must be at least 8 high and 16 wide, or a step
		// of 0 keeps the loop from ending.
		for (int y = tex.height - 1; y >= 0; y -= tex.height / 8)
		{
			string row = "  ";
			for (int x = 0; x < tex.width; x += tex.width / 16)
			{
				// Red 0..1 is scaled to an index 0..9. For example r = 0.55 gives '+', and r = 1.0
				// gives 10, which is clamped to 9 ('@').
				row += " .:-=+*#%@"[Mathf.Clamp((int)(tex.GetPixel(x, y).r * 10f), 0, 9)];
			}
			Console.WriteLine(row);
		}
	}

	public static int RunGraph(string[] _args)
	{
		string seedText = _args.Length > 1 ? _args[1] : "example";
		Graph g = BuildGraph(seedText);
		PreviewNodeSmall preview = AddPreview<PreviewNodeSmall>(g, 64);
		// Added with no input, to show what a preview without a source holds after frames run.
		PreviewNodeSmall unconnected = g.graph.AddNode<PreviewNodeSmall>();
		g.graph.UpdateValues();
		if (!Render(preview))
		{
			Console.WriteLine("preview did not finish");
			return 1;
		}
		Console.WriteLine("seed \"{0}\" -> {1}", seedText, g.seed.GetValue(g.seed.GetOutputPort("Output")));
		IModule output = g.clamp.GetGenerator();
		foreach (int p in new[] { 0, 1000, 4096, 8000 })
		{
			Console.WriteLine("  value at ({0}, 0, {0}): {1:0.######}", p, output.GetValue(p, 0, p));
		}
		PrintPreview("graph", preview);
		Console.WriteLine("unconnected preview: {0}", unconnected.PreviewTexture == null ? "empty" : "rendered");

		// An inspector edit on the Perlin node rebuilds everything downstream.
		g.perlin.Frequency *= 4f;
		// Changing the field alone is not enough. OnValueChange is what the inspector calls to
		// rebuild.
		g.perlin.OnValueChange();
		Render(preview);
		PrintPreview("after Perlin Frequency x4", preview);

		// The graph's "Update All Nodes".
		g.graph.UpdateValues();
		Render(preview);
		PrintPreview("after Update All Nodes", preview);
		return 0;
	}

	public static int RunPng(string[] _args)
	{
		string file = _args.Length > 1 ? _args[1] : "TGN_Output";
		Graph g = BuildGraph("example");
		PNGOutputNode png = g.graph.AddNode<PNGOutputNode>();
		// The extension is stripped because ".png" is added when the file is read back: "out.png"
		// becomes "out".
		png.FileName = Path.GetFileNameWithoutExtension(file);
		Connect(g.clamp, "Output", png, "Input");
		if (!Render(png))
		{
			Console.WriteLine("PNG output did not finish");
			return 1;
		}
		string path = Utils.GetApplicationScratchPath() + "/" + png.FileName + ".png";
		// LoadImage resizes the 1x1 texture to the decoded image, so width and height come from
		// the file written.
		Texture2D check = new Texture2D(1, 1);
		check.LoadImage(File.ReadAllBytes(path));
		Console.WriteLine("wrote {0}: {1} bytes, {2}x{3}, checksum {4}", path, new FileInfo(path).Length, check.width, check.height, Checksum(check));
		return 0;
	}

	public static int RunXml(string[] _args)
	{
		string file = _args.Length > 1 ? _args[1] : "TGN_Output";
		Graph g = BuildGraph("example");
		XMLOutputNode xml = g.graph.AddNode<XMLOutputNode>();
		// The extension is stripped here as in RunPng. ExportXML returns the path it wrote.
		xml.FileName = Path.GetFileNameWithoutExtension(file);
		Connect(g.clamp, "Output", xml, "Input");
		string path = xml.ExportXML();
		Console.WriteLine("--- " + path);
		Console.Write(File.ReadAllText(path));
		return 0;
	}

	public static int RunStamps(string[] _args)
	{
		RWGTerrainRuleGraph graph = ScriptableObject.CreateInstance<RWGTerrainRuleGraph>();
		graph.Init();
		foreach (StampManager.StampData stamp in StampManager.AllStamps.Values)
		{
			// Prints the value at the middle index of each stamp: for 256x256 that is [128, 128].
			Console.WriteLine("stamp {0}: {1}x{2}, centre height {3:0.###}", stamp.Name, stamp.Data.GetLength(0), stamp.Data.GetLength(1), stamp.Data[stamp.Data.GetLength(0) / 2, stamp.Data.GetLength(1) / 2]);
		}
		SeedInputNode seed = graph.AddNode<SeedInputNode>();
		NoiseFromStampNode stampNode = graph.AddNode<NoiseFromStampNode>();
		stampNode.AddStampName("blob");
		stampNode.AddStampName("ramp");
		stampNode.Frequency = 2;
		stampNode.MinScale = 0.6f;
		stampNode.MaxScale = 1.4f;
		stampNode.MinOffsetX = stampNode.MinOffsetY = -0.1f;
		stampNode.MaxOffsetX = stampNode.MaxOffsetY = 0.1f;
		stampNode.MaxRotation = 360;
		stampNode.BlurRadius = 3;
		PreviewNodeSmall preview = graph.AddNode<PreviewNodeSmall>();
		preview.PreviewTextureSize = 32;
		seed.GetOutputPort("Output").Connect(stampNode.GetInputPort("Seed"));
		stampNode.GetOutputPort("Output").Connect(preview.GetInputPort("Input"));
		// Back to the first seed: the same placements and the same blur as before.
		foreach (string s in new[] { "a", "b", "c", "d", "a" })
		{
			// OnValueChange after the seed is set makes the stamp node redo its placements for the
			// new seed.
			seed.Seed = s;
			seed.OnValueChange();
			Render(preview);
			PrintPreview("stamps " + string.Join(",", stampNode.GetStampList()) + ", seed \"" + s + "\"", preview);
		}
		graph.ReloadStamps();
		Render(preview);
		Console.WriteLine("after Reload Stamps: {0} stamps, checksum {1}", StampManager.AllStamps.Count, Checksum(preview.PreviewTexture));
		graph.Cleanup();
		// Shows whether Cleanup cleared the shared stamp table.
		Console.WriteLine("after Cleanup: AllStamps is {0}", StampManager.AllStamps == null ? "null" : "set");
		return 0;
	}
}
