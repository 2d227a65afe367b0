using System.Collections;
using System.IO;
using WorldGenerationEngine.Input;

// Loads the game's static data from Data/Config.
public static class WorldStaticData
{
	public delegate void ProgressDelegate(string _name, float _progress);

	public static IEnumerator LoadAllXmlsCo(bool _isStartup = false, WorldStaticData.ProgressDelegate _progressDelegate = null)
	{
		BlocksFromXml.CreateBlocks(new XmlFile("blocks"));
		yield return null;
		ItemClassesFromXml.CreateItemClasses(new XmlFile("items"));
		yield return null;
		EntityClassesFromXml.Load(new XmlFile("entityclasses"));
		yield return null;
		// The base archetypes, then the bundle files that are present.
		ArchetypesFromXml.Load(new XmlFile("archetypes"), Archetype.ArchetypeBundle.None);
		Archetype.ArchetypeBundle[] bundles = { Archetype.ArchetypeBundle.Preorder, Archetype.ArchetypeBundle.DLC1, Archetype.ArchetypeBundle.DLC2, Archetype.ArchetypeBundle.DLC3 };
		for (int i = 0; i < bundles.Length; i++)
		{
			if (File.Exists(Utils.GetGameDir("Data/Config") + "/archetypes" + (i + 2) + ".xml"))
			{
				ArchetypesFromXml.Load(new XmlFile("archetypes" + (i + 2)), bundles[i]);
			}
		}
		yield return null;
		yield return RulesFromXml.Load(new XmlFile("rwgmixer"));
		if (_progressDelegate != null)
		{
			_progressDelegate("rwgmixer", 1f);
		}
	}

	// Loads one config file again by name.
	public static void Reset(string _name)
	{
		if (_name == "rwgmixer")
		{
			ThreadManager.RunCoroutineSync(RulesFromXml.Load(new XmlFile("rwgmixer")));
		}
	}

	public static void Cleanup()
	{
		RulesFromXml.Cleanup();
	}

	public static void Cleanup(string _name)
	{
		if (_name == null || _name == "rwgmixer")
		{
			RulesFromXml.Cleanup();
		}
	}
}
