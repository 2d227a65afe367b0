using UMA;

// The character screen's frame; it is told when the player's avatar is rebuilt.
public class XUiC_CharacterFrameWindow
{
	public void umaData_OnCharacterUpdated(UMAData _umaData)
	{
	}
}
