/// <summary>
/// The UI of a local player; primaryUI is the first player's.
/// </summary>
public class LocalPlayerUI
{
	public static LocalPlayerUI primaryUI;
}
