using System.Collections;
using System.Threading;

public static class ThreadManager
{
	private static Thread mainThread = Thread.CurrentThread;

	public static bool IsMainThread()
	{
		return Thread.CurrentThread == mainThread;
	}

	// Runs a coroutine to its end at once, stepping into the coroutines it yields.
	public static void RunCoroutineSync(IEnumerator _routine)
	{
		while (_routine.MoveNext())
		{
			IEnumerator inner = _routine.Current as IEnumerator;
			if (inner != null)
			{
				ThreadManager.RunCoroutineSync(inner);
			}
		}
	}
}
