// The start: a console host that does the engine's part (game folder, scratch folder, frames)
// and runs one job of the game's code per command.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Each command maps to one static job and its return value becomes the exit code. 0 means success
/// and 1 means usage or failure.
/// </summary>
public static class Program
{
	public static int Main(string[] _args)
	{
		string root = AppDomain.CurrentDomain.BaseDirectory;
		// Walks up from the binary's folder until one holds Data/Config. TrimEnd drops a trailing
		// separator, without which GetDirectoryName would return the same folder and the loop
		// would not move.
		while (!Directory.Exists(Path.Combine(root, "Data", "Config")))
		{
			root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
		}
		// Both paths are set before any command runs, because the game's code reads them in place
		// of the engine.
		Application.dataPath = Path.Combine(root, "Data");
		Application.temporaryCachePath = Path.Combine(Path.GetTempPath(), "example-scratch");

		// With no argument the switch matches nothing, and the usage text below is printed.
		string command = _args.Length > 0 ? _args[0] : "";
		switch (command)
		{
			case "log":
				return RunLog();
			case "profile":
				return RunProfile();
			case "types":
				return RunTypes();
			case "stream":
				return RunStream();
			case "creative":
				return CreativeCommands.Run(_args);
			case "net":
				return NetCommands.RunNet();
			case "archetypes":
				return ArchetypeCommands.RunArchetypes();
			case "archetype-preview":
				return CharacterCommands.RunArchetypePreview(_args);
			case "character-creator":
				return CharacterCommands.RunCharacterCreator();
			case "preview-helpers":
				return CharacterCommands.RunPreviewHelpers();
			case "screenshot-anim":
				return CharacterCommands.RunScreenshotAnim();
			case "graph":
				return TerrainGraphCommands.RunGraph(_args);
			case "png":
				return TerrainGraphCommands.RunPng(_args);
			case "xml":
				return TerrainGraphCommands.RunXml(_args);
			case "stamps":
				return TerrainGraphCommands.RunStamps(_args);
			case "worldgen":
				return WorldGenCommands.RunWorldGen(_args);
			case "graphterrain":
				return WorldGenCommands.RunGraphTerrain(_args);
			case "export-preview":
				return NodeWorldCommands.RunExportPreview(_args);
			case "road-test":
				return NodeWorldCommands.RunRoadTest(_args);
		}
		Console.WriteLine("Commands: log | profile | types | stream | creative [search text] | net | archetypes | archetype-preview [name] | character-creator | preview-helpers | screenshot-anim | graph <seed> | png <file> | xml <file> | stamps | worldgen <seed> <size> | graphterrain <seed> | export-preview [size] | road-test");
		return 1;
	}

	private static int RunLog()
	{
		SdtdLog.Init();
		SdtdLog.Out(SdtdLog.Channel.General, "general out");
		SdtdLog.Debug(SdtdLog.Channel.General, "general debug");
		SdtdLog.Trace(SdtdLog.Channel.General, "general trace (not written: General is at Debug)");
		SdtdLog.Out(SdtdLog.Channel.Net, "net out");
		SdtdLog.Debug(SdtdLog.Channel.Net, "net debug (not written: Net is at Out)");
		SdtdLog.Trace(SdtdLog.Channel.TerrainGen, "terrain trace");
		SdtdLog.Out(SdtdLog.Channel.UI, "ui out (not written: UI is Off)");
		SdtdLog.ListChannels();
		// The log file is read back only after Cleanup.
		SdtdLog.Cleanup();
		string path = Utils.GetApplicationScratchPath() + "/sdtd.log";
		Console.WriteLine("--- " + path);
		Console.Write(File.ReadAllText(path));
		return 0;
	}

	private static int RunProfile()
	{
		// Three "sleep" entries of 5, 10 and 15 ms, so the call count is 3 and the total is at
		// least 30000 us.
		for (int i = 0; i < 3; i++)
		{
			using (ProfilerUsingFactory.Profile("sleep"))
			{
				System.Threading.Thread.Sleep(5 * (i + 1));
			}
		}
		ProfilerTFP.StartTimer("count");
		long sum = 0;
		for (int i = 0; i < 1000000; i++)
		{
			sum += i;
		}
		ProfilerTFP.StopTimer("count");
		// Printed once before Reset and twice after it, so the output shows what Reset clears from
		// each view.
		PrintProfiles("since reset", ProfilerTFP.GetProfilesReset());
		ProfilerTFP.Reset();
		PrintProfiles("total after reset", ProfilerTFP.GetProfilesTotal());
		PrintProfiles("since reset after reset", ProfilerTFP.GetProfilesReset());
		return 0;
	}

	private static void PrintProfiles(string _title, List<ProfilerTFP.ProfilerEntry> _entries)
	{
		Console.WriteLine(_title + ":");
		foreach (ProfilerTFP.ProfilerEntry e in _entries)
		{
			Console.WriteLine("  {0}: calls {1}, total {2} us, min {3} us, max {4} us, avg {5} us", e.Name, e.InvocationCount, e.MicroSec_Total, e.MicroSec_Min, e.MicroSec_Max, e.MicroSec_Avg);
		}
	}

	private static int RunTypes()
	{
		foreach (ITimer timer in TypeLoader.GetTypes<ITimer>())
		{
			Console.WriteLine("ITimer: " + timer.GetType().Name);
		}
		foreach (IMemoryPoolableObject obj in TypeLoader.GetTypes<IMemoryPoolableObject>())
		{
			Console.WriteLine("IMemoryPoolableObject: " + obj.GetType().Name);
		}
		return 0;
	}

	private static int RunStream()
	{
		PooledExpandableMemoryStream first;
		// The using block disposes the stream. The second AllocSync below shows whether that
		// returned it to the pool.
		using (PooledExpandableMemoryStream stream = MemoryPools.poolMemoryStream.AllocSync(true))
		{
			first = stream;
			byte[] data = System.Text.Encoding.UTF8.GetBytes("hello pooled stream");
			stream.Write(data, 0, data.Length);
			stream.Close();
			Console.WriteLine("written: " + stream.Length + " bytes, still usable after Close: " + stream.CanWrite);
		}
		PooledExpandableMemoryStream again = MemoryPools.poolMemoryStream.AllocSync(true);
		// ReferenceEquals reports whether the pool handed back the same object, and the length
		// shows whether it was emptied on return.
		Console.WriteLine("allocated again: same stream " + ReferenceEquals(first, again) + ", length " + again.Length);
		return 0;
	}
}
