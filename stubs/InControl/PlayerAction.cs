// Stand-in for the input library's (InControl) PlayerAction: holds the state the host gives it each frame.
namespace InControl
{
	public class PlayerAction
	{
		public string Name;

		public bool IsPressed;

		public bool WasPressed;

		public bool WasReleased;

		public PlayerAction(string _name)
		{
			Name = _name;
		}

		// The device's state for this frame; the edges are taken against the last frame's state.
		public void Set(bool _pressed)
		{
			WasPressed = _pressed && !IsPressed;
			WasReleased = !_pressed && IsPressed;
			IsPressed = _pressed;
		}
	}
}
