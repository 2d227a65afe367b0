// Stand-in for the engine's UnityEngine.SystemInfo: no compute shaders, so callers take their CPU
// paths.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static bool supportsComputeShaders => false;

		public static int graphicsMemorySize => 0;
	}
}
