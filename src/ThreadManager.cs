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
		public object parameter;
		public TaskFunctionDelegate task;
		public MainThreadTaskFunctionDelegate mainThreadTask;
		public ExitCallbackTask exitDelegate;
		public Exception exception;
	}

	private static readonly Queue<Action> mainThreadQueue = new Queue<Action>();

	private static MainThreadRunner runner;

	// Runs _task on a worker thread; _exitDelegate then runs on the main thread, during a frame
	// (or on the worker without _exitOnMainThread), with the exception the task threw (or null).
	public static TaskInfo AddSingleTask(TaskFunctionDelegate _task, object _parameter = null, ExitCallbackTask _exitDelegate = null, bool _exitOnMainThread = true, bool _logException = true)
	{
		EnsureRunner();
		TaskInfo info = new TaskInfo();
		info.parameter = _parameter;
		info.task = _task;
		info.exitDelegate = _exitDelegate;
		RunOnWorker(() =>
		{
			try
			{
				info.task(info);
			}
			catch (Exception e)
			{
				info.exception = e;
				if (_logException)
				{
					Log.Error("Exception in task: " + e);
				}
			}
			if (info.exitDelegate != null && !_exitOnMainThread)
			{
				info.exitDelegate(info, info.exception);
			}
			else if (info.exitDelegate != null)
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

	public delegate void ThreadFunctionDelegate(ThreadManager.ThreadInfo _threadInfo);

	public delegate void ExitCallbackThread(ThreadManager.ThreadInfo _threadInfo, System.Exception _e);

	// A started thread; WaitForEnd returns once its function has returned, so it may be called
	// from the thread's own exit callback.
	public class ThreadInfo
	{
		private readonly ManualResetEvent ended = new ManualResetEvent(false);

		public ThreadInfo(string _name, object _parameter)
		{
		}

		public void WaitForEnd()
		{
			ended.WaitOne();
		}

		internal void SetEnded()
		{
			ended.Set();
		}
	}

	// The threads started here that have not ended yet, by name.
	public static readonly Dictionary<string, ThreadInfo> ActiveThreads = new Dictionary<string, ThreadInfo>();

	// Runs _threadFunction on a new thread, then exitCallback on that thread with the exception the
	// function threw, if any. Threads named "silent_..." are not logged.
	public static ThreadManager.ThreadInfo StartThread(string _name, ThreadManager.ThreadFunctionDelegate _threadFunction, ThreadPriority threadPriority = ThreadPriority.Normal, object _parameter = null, ThreadManager.ExitCallbackThread exitCallback = null, bool _isBackground = true, bool CatchExceptions = true)
	{
		ThreadManager.ThreadInfo threadInfo = new ThreadManager.ThreadInfo(_name, _parameter);
		bool silent = _name.StartsWith("silent_");
		Thread thread = new Thread(() =>
		{
			System.Exception exception = null;
			try
			{
				_threadFunction(threadInfo);
			}
			catch (System.Exception e)
			{
				if (!CatchExceptions)
				{
					throw;
				}
				exception = e;
				Log.Error("Exception in thread " + _name + ": " + e);
			}
			finally
			{
				lock (ActiveThreads)
				{
					ActiveThreads.Remove(_name);
				}
				threadInfo.SetEnded();
			}
			if (!silent)
			{
				Log.Out("Thread " + _name + " ended");
			}
			if (exitCallback != null)
			{
				exitCallback(threadInfo, exception);
			}
		}, 256 * 1024);
		thread.Name = _name;
		thread.Priority = threadPriority;
		thread.IsBackground = _isBackground;
		lock (ActiveThreads)
		{
			ActiveThreads[_name] = threadInfo;
		}
		if (!silent)
		{
			Log.Out("Started thread " + _name);
		}
		thread.Start();
		return threadInfo;
	}

	private static readonly Queue<Action> workerQueue = new Queue<Action>();

	private static int idleWorkers;

	// Hands _action to a waiting worker, or starts a new one when none waits, so a task that waits
	// on its own child tasks never holds them up (the system pool adds threads only slowly). A
	// worker ends after a second without work.
	private static void RunOnWorker(Action _action)
	{
		bool start;
		lock (workerQueue)
		{
			workerQueue.Enqueue(_action);
			start = workerQueue.Count > idleWorkers;
			if (!start)
			{
				Monitor.Pulse(workerQueue);
			}
		}
		if (start)
		{
			Thread thread = new Thread(WorkerLoop);
			thread.Name = "ThreadManager worker";
			thread.IsBackground = true;
			thread.Start();
		}
	}

	private static void WorkerLoop()
	{
		while (true)
		{
			Action action;
			lock (workerQueue)
			{
				while (workerQueue.Count == 0)
				{
					idleWorkers++;
					bool woken = Monitor.Wait(workerQueue, 1000);
					idleWorkers--;
					if (!woken && workerQueue.Count == 0)
					{
						return;
					}
				}
				action = workerQueue.Dequeue();
			}
			action();
		}
	}
}
