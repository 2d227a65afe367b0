// Stand-in for the engine's UnityEngine.Time: advanced by EngineLoop, one fixed step a frame.
namespace UnityEngine
{
	public static class Time
	{
		public static int frameCount;

		public static float time;

		public static float deltaTime = 1f / 60f;
	}
}
