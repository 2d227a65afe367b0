public enum EnumGamePrefs
{
	/// <summary>
	/// The order fixes each numeric value, and inserting a member shifts every value after it.
	/// </summary>
	GameMode,
	CreativeMenuEnabled,
	EACEnabled,
	UserDataFolder,
	WorldGenSeed,
	WorldGenSize
}
