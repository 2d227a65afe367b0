public class RandomTownNameGenerator : NameGeneratorBase
{
	/// <summary>
	/// Name parts, handed to NameGeneratorBase through Starts and Ends.
	/// </summary>
	private static readonly string[] starts = { "Ash", "Bell", "Birch", "Black", "Cedar", "Clear", "Cold", "Copper", "Deer", "Elm", "Fair", "Fox", "Glen", "Gold", "Green", "Hawk", "Iron", "Lake", "Maple", "Mill", "Oak", "Pine", "Red", "River", "Rock", "Salt", "Silver", "Stone", "Sun", "Willow", "Wolf" };

	private static readonly string[] ends = { "brook", "burg", "by", "dale", "field", "ford", "gate", "haven", "hill", "land", "mouth", "port", "ridge", "stead", "ton", "vale", "ville", "water", "wood" };

	protected override string[] Starts => starts;

	protected override string[] Ends => ends;

	/// <summary>
	/// "{0}" alone adds nothing around the name.
	/// </summary>
	protected override string Format => "{0}";
}
