using InControl;

// The gamepad actions of the menus.
public class PlayerActionsGUI : PlayerActionSet
{
	public PlayerAction PageUp;

	public PlayerAction PageDown;

	public PlayerAction RightStickLeft;

	public PlayerAction RightStickRight;

	public PlayerActionsGUI()
	{
		// The actions start without bindings; the names tell them apart within this set.
		this.PageUp = base.CreatePlayerAction("GUI Page Up");
		this.PageDown = base.CreatePlayerAction("GUI Page Down");
		this.RightStickLeft = base.CreatePlayerAction("GUI Right Stick Left");
		this.RightStickRight = base.CreatePlayerAction("GUI Right Stick Right");
	}
}
