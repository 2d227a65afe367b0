/// <summary>
/// Boolean game info keys; only one is defined.
/// </summary>
public enum GameInfoBool
{
	EACEnabled
}
