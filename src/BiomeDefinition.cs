/// <summary>
/// Names and map colours of the biome ids the generation rules use, indexed by id.
/// </summary>
public class BiomeDefinition
{
	public static readonly string[] BiomeNames = createNames();

	public static readonly uint[] BiomeColors = createColors();

	private static string[] createNames()
	{
		string[] names = new string[256];
		names[1] = "snow";
		names[3] = "pine_forest";
		names[5] = "desert";
		names[8] = "wasteland";
		names[9] = "burnt_forest";
		return names;
	}

	private static uint[] createColors()
	{
		uint[] colors = new uint[256];
		colors[1] = 0xFFFFFF;
		colors[3] = 0x004000;
		colors[5] = 0xFFE477;
		colors[8] = 0xFFA800;
		colors[9] = 0xBA00FF;
		return colors;
	}
}
