public enum EnumGamePrefs
{
	GameMode,
	CreativeMenuEnabled
}
