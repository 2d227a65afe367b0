using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Points the game folder at the repo's Data/ and the scratch and user folders at the tests' own.
public static class TestEnvironment
{
	public static readonly string Root = FindRoot();

	public static readonly string Scratch = Path.Combine(Path.GetTempPath(), "tests-scratch-" + Guid.NewGuid().ToString("N"));

	private static string FindRoot()
	{
		string root = AppDomain.CurrentDomain.BaseDirectory;
		while (!Directory.Exists(Path.Combine(root, "Data", "Config")))
		{
			root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
		}
		return root;
	}

	public static void UseRepoData()
	{
		Application.dataPath = Path.Combine(Root, "Data");
		Application.temporaryCachePath = Scratch;
	}
}
