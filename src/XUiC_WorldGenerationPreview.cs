/// <summary>
/// The preview of a generated world in the world generation window.
/// </summary>
public class XUiC_WorldGenerationPreview
{
	public static XUiC_WorldGenerationPreview Instance;

	public bool IsOpen;

	public void GeneratePreview()
	{
	}
}
