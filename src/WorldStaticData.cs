using System.Collections;
using System.IO;

// Loads the game's static data from Data/Config.
public static class WorldStaticData
{
	public static IEnumerator LoadAllXmlsCo()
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
	}
}
