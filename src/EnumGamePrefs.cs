public enum EnumGamePrefs
{
	GameMode,
	CreativeMenuEnabled,
	EACEnabled
}
