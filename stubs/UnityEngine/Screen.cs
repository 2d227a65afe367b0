// Stand-in for the engine's UnityEngine.Screen: the window's size and mode as the host sets them.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 1920;

		public static bool fullScreen;
	}
}
