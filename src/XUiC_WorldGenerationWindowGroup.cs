/// <summary>
/// The world generation window; while it is open an existing world of the same name is generated
/// again.
/// </summary>
public class XUiC_WorldGenerationWindowGroup
{
	public static XUiC_WorldGenerationWindowGroup Instance;

	public bool IsOpen;
}
