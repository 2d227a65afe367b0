using UMA;

// The character screen's frame; it redraws the character preview once the player's avatar is rebuilt.
public class XUiC_CharacterFrameWindow
{
	public bool IsDirty;

	public void umaData_OnCharacterUpdated(UMAData _umaData)
	{
		IsDirty = true;
	}
}
