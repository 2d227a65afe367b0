public enum EnumGameStats
{
	/// <summary>
	/// Used as a key for game stats. Its numeric value is 0.
	/// </summary>
	IsCreativeMenuEnabled
}
