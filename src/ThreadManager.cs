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

	// Runs _routine on the main thread's frames.
	public static Coroutine StartCoroutine(IEnumerator _routine)
	{
		EnsureRunner();
		return runner.StartCoroutine(_routine);
	}

	public delegate void TaskFunctionDelegate(TaskInfo _taskInfo);

	public delegate void ExitCallbackTask(TaskInfo _taskInfo, Exception _e);

	public delegate void MainThreadTaskFunctionDelegate(TaskInfo _taskInfo);

	public class TaskInfo
	{
		public string name;
		public object parameter;
		public TaskFunctionDelegate task;
		public MainThreadTaskFunctionDelegate mainThreadTask;
		public ExitCallbackTask exitDelegate;
		public Exception exception;
	}

	private static readonly Queue<Action> mainThreadQueue = new Queue<Action>();

	private static MainThreadRunner runner;

	// Runs _task on a worker thread; _exitDelegate then runs on the main thread, during a frame,
	// with the exception the task threw (or null).
	public static TaskInfo AddSingleTask(TaskFunctionDelegate _task, object _parameter = null, ExitCallbackTask _exitDelegate = null)
	{
		EnsureRunner();
		TaskInfo info = new TaskInfo();
		info.parameter = _parameter;
		info.task = _task;
		info.exitDelegate = _exitDelegate;
		ThreadPool.QueueUserWorkItem(_ =>
		{
			try
			{
				info.task(info);
			}
			catch (Exception e)
			{
				info.exception = e;
				Log.Error("Exception in task: " + e);
			}
			if (info.exitDelegate != null)
			{
				QueueOnMainThread(() => info.exitDelegate(info, info.exception));
			}
		});
		return info;
	}

	// Queues _func for the main thread; it runs during the next frame.
	public static void AddSingleTaskMainThread(string _name, MainThreadTaskFunctionDelegate _func, object _parameter = null)
	{
		EnsureRunner();
		TaskInfo info = new TaskInfo();
		info.name = _name;
		info.parameter = _parameter;
		info.mainThreadTask = _func;
		QueueOnMainThread(() => info.mainThreadTask(info));
	}

	private static void QueueOnMainThread(Action _action)
	{
		lock (mainThreadQueue)
		{
			mainThreadQueue.Enqueue(_action);
		}
	}

	// The engine runs Update on the main thread each frame; the runner empties the queue there.
	private static void EnsureRunner()
	{
		if (IsMainThread() && runner == null)
		{
			runner = new GameObject("ThreadManager").AddComponent<MainThreadRunner>();
		}
	}

	private class MainThreadRunner : MonoBehaviour
	{
		private void Update()
		{
			while (true)
			{
				Action action;
				lock (mainThreadQueue)
				{
					if (mainThreadQueue.Count == 0)
					{
						return;
					}
					action = mainThreadQueue.Dequeue();
				}
				try
				{
					action();
				}
				catch (Exception e)
				{
					Log.Error("Exception in main thread task: " + e);
				}
			}
		}
	}
}
