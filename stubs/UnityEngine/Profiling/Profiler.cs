// Stand-in for the engine's UnityEngine.Profiling namespace: the game's code names it, nothing in it is called.
namespace UnityEngine.Profiling
{
	public static class Profiler
	{
	}
}
