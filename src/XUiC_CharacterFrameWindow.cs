using UMA;

// The character screen's frame; it marks itself dirty once the player's avatar is rebuilt.
public class XUiC_CharacterFrameWindow
{
	public bool IsDirty;

	public void umaData_OnCharacterUpdated(UMAData _umaData)
	{
		IsDirty = true;
	}
}
