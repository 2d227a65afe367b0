/*
 * Profiler helpers whose calls the compiler drops unless ENABLE_PROFILER is defined; each just
 * queries ThreadManager.IsMainThread.
 */
using System.Diagnostics;


/// <summary>
/// https://docs.unity3d.com/Documentation/Manual/Profiler.html
/// </summary>
public static class ProfilerExt
{
	[Conditional("ENABLE_PROFILER")]
	public static void BeginSampleThreadSafe(string _caption)
	{
		ThreadManager.IsMainThread();
	}

	[Conditional("ENABLE_PROFILER")]
	public static void EndSampleThreadSafe()
	{
		ThreadManager.IsMainThread();
	}

}
