public enum EnumGamePrefs
{
	UserDataFolder,
	WorldGenSeed,
	WorldGenSize
}
