using System.Collections.Generic;
using System.IO;

/// <summary>
/// The game's texts by key, read from Data/Config/Localization.txt (lines of "key,text"); a key
/// without text is returned as it is.
/// </summary>
public static class Localization
{
	private static Dictionary<string, string> texts;

	public static string Get(string _key)
	{
		if (texts == null)
		{
			load();
		}
		string text;
		return texts.TryGetValue(_key, out text) ? text : _key;
	}

	private static void load()
	{
		Dictionary<string, string> loaded = new Dictionary<string, string>();
		string path = Utils.GetGameDir("Data/Config/Localization.txt");
		if (File.Exists(path))
		{
			foreach (string line in File.ReadAllLines(path))
			{
				int comma = line.IndexOf(',');
				if (comma > 0)
				{
					loaded[line.Substring(0, comma)] = line.Substring(comma + 1);
				}
			}
		}
		texts = loaded;
	}
}
