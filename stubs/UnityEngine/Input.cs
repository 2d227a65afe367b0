// Stand-in for the engine's UnityEngine.Input: the mouse buttons and position as the host feeds them each frame.
namespace UnityEngine
{
	public static class Input
	{
		public static Vector3 mousePosition;

		public static bool[] mouseButtons = new bool[3];

		public static bool GetMouseButton(int _button)
		{
			return mouseButtons[_button];
		}
	}
}
