using InControl;

// The local player's input, with the action set of the menus.
public class PlayerActionsLocal : PlayerActionSet
{
	public PlayerActionsGUI GUIActions = new PlayerActionsGUI();
}
