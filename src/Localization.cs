using System.Collections.Generic;
using System.IO;

// The game's texts from Data/Config/Localization.txt (lines "Key,English"); a key without a text
// stands for itself.
public static class Localization
{
	public static string Get(string _key)
	{
		if (Localization.texts == null)
		{
			Localization.Load();
		}
		string text;
		return Localization.texts.TryGetValue(_key, out text) ? text : _key;
	}

	private static void Load()
	{
		// Set before the file check, so a missing file is not retried and every key returns
		// itself.
		Localization.texts = new Dictionary<string, string>();
		string path = Utils.GetGameDir("Data/Config/Localization.txt");
		if (!File.Exists(path))
		{
			Log.Warning("No localization file " + path);
			return;
		}
		string[] lines = File.ReadAllLines(path);
		// The first line is a header and is skipped.
		for (int i = 1; i < lines.Length; i++)
		{
			int comma = lines[i].IndexOf(',');
			if (comma > 0)
			{
				Localization.texts[lines[i].Substring(0, comma)] = lines[i].Substring(comma + 1);
			}
		}
	}

	private static Dictionary<string, string> texts;
}
