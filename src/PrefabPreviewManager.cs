/// <summary>
/// Shows the prefabs of a generated world in its preview once they are ready.
/// </summary>
public class PrefabPreviewManager
{
	public static bool ReadyToDisplay;
}
