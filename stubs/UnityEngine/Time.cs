// Stand-in for the engine's UnityEngine.Time: advanced by EngineLoop, one fixed step a frame.
namespace UnityEngine
{
	public static class Time
	{
		public static int frameCount;

		public static float time;

		public static float deltaTime = 1f / 60f;

		public static float unscaledDeltaTime = 1f / 60f;

		public static float timeScale = 1f;

		private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

		public static float realtimeSinceStartup
		{
			get { return (float)clock.Elapsed.TotalSeconds; }
		}
	}
}
