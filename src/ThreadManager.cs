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

	// Runs _task on a worker thread; _exitDelegate then runs on the main thread, during a frame
	// (or on the worker without _exitOnMainThread), with the exception the task threw (or null).
	public static TaskInfo AddSingleTask(TaskFunctionDelegate _task, object _parameter = null, ExitCallbackTask _exitDelegate = null, bool _exitOnMainThread = true, bool _logException = true)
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
		info.name = _name;
		info.parameter = _parameter;
		info.mainThreadTask = _func;
		QueueOnMainThread(() => info.mainThreadTask(info));
	}

	// Runs a coroutine to its end at once, stepping into nested coroutines.
	public static void RunCoroutineSync(IEnumerator _routine)
	{
		Stack<IEnumerator> stack = new Stack<IEnumerator>();
		stack.Push(_routine);
		while (stack.Count > 0)
		{
			IEnumerator top = stack.Peek();
			if (!top.MoveNext())
			{
				stack.Pop();
			}
			else if (top.Current is IEnumerator)
			{
				stack.Push((IEnumerator)top.Current);
			}
		}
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

	/// <summary>
	/// A started thread; WaitForEnd returns once its function has returned, so it may be called
	/// from the thread's own exit callback.
	/// </summary>
	public class ThreadInfo
	{
		public string name;

		public object parameter;

		private readonly ManualResetEvent ended = new ManualResetEvent(false);

		public ThreadInfo(string _name, object _parameter)
		{
			name = _name;
			parameter = _parameter;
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

	public static UnityEngine.Coroutine StartCoroutine(System.Collections.IEnumerator _routine)
	{
		EnsureRunner();
		return runner.StartCoroutine(_routine);
	}

	/// <summary>
	/// Runs _threadFunction on a new thread, then _exitCallback on that thread with the exception the
	/// function threw, if any. Threads named "silent_..." are not logged.
	/// </summary>
	public static ThreadManager.ThreadInfo StartThread(string _name, ThreadManager.ThreadFunctionDelegate _threadFunction, ThreadPriority _priority, object _parameter, ThreadManager.ExitCallbackThread _exitCallback, bool _isBackground)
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
				exception = e;
				Log.Error("Exception in thread " + _name + ": " + e);
			}
			threadInfo.SetEnded();
			if (!silent)
			{
				Log.Out("Thread " + _name + " ended");
			}
			if (_exitCallback != null)
			{
				_exitCallback(threadInfo, exception);
			}
		}, 256 * 1024);
		thread.Name = _name;
		thread.Priority = _priority;
		thread.IsBackground = _isBackground;
		if (!silent)
		{
			Log.Out("Started thread " + _name);
		}
		thread.Start();
		return threadInfo;
	}
}
