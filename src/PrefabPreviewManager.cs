/// <summary>
/// Holds whether a generated world's prefabs are ready for its preview: cleared when generation starts, set when it ends.
/// </summary>
public class PrefabPreviewManager
{
	public static bool ReadyToDisplay;
}
