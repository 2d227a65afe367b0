using System.Collections;

// Loads the game's static data from Data/Config.
public static class WorldStaticData
{
	public static IEnumerator LoadAllXmlsCo()
	{
		BlocksFromXml.CreateBlocks(new XmlFile("blocks"));
		yield return null;
		ItemClassesFromXml.CreateItemClasses(new XmlFile("items"));
		yield return null;
	}
}
