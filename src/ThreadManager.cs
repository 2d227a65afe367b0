using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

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

	public delegate void ThreadFunctionDelegate(ThreadInfo _threadInfo);

	public delegate void ThreadFunctionEndDelegate(ThreadInfo _threadInfo, bool _exitForException);

	public class ThreadInfo
	{
		public readonly string name;

		public ThreadInfo(string _name)
		{
			name = _name;
		}
	}

	// The threads started here that have not ended yet, by name.
	public static readonly Dictionary<string, ThreadInfo> ActiveThreads = new Dictionary<string, ThreadInfo>();

	public static ThreadInfo StartThread(string _name, ThreadFunctionDelegate _threadFunction, ThreadPriority threadPriority = ThreadPriority.Normal, ThreadFunctionEndDelegate exitCallback = null, bool CatchExceptions = true)
	{
		ThreadInfo info = new ThreadInfo(_name);
		Thread thread = new Thread(() =>
		{
			bool exitForException = false;
			try
			{
				_threadFunction(info);
			}
			catch (Exception e)
			{
				if (!CatchExceptions)
				{
					throw;
				}
				Log.Error("Exception in thread " + _name + ":");
				Log.Exception(e);
				exitForException = true;
			}
			finally
			{
				lock (ActiveThreads)
				{
					ActiveThreads.Remove(_name);
				}
			}
			if (exitCallback != null)
			{
				exitCallback(info, exitForException);
			}
		});
		thread.Name = _name;
		thread.Priority = threadPriority;
		thread.IsBackground = true;
		lock (ActiveThreads)
		{
			ActiveThreads[_name] = info;
		}
		thread.Start();
		return info;
	}

	private class CoroutineHost : MonoBehaviour
	{
	}

	private static CoroutineHost coroutineHost;

	// Runs _routine on the main thread's frames.
	public static Coroutine StartCoroutine(IEnumerator _routine)
	{
		if (coroutineHost == null)
		{
			coroutineHost = new GameObject("ThreadManager").AddComponent<CoroutineHost>();
		}
		return coroutineHost.StartCoroutine(_routine);
	}
}
