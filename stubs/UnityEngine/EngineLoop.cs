// The engine's part of running scripts, as a plain stand-in: the host (the example or a test)
// calls RunFrame, which advances Time, calls Start once and then Update and LateUpdate on every
// live behaviour, steps coroutines and destroys what was destroyed during the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private class Routine
		{
			public MonoBehaviour owner;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public Coroutine handle = new Coroutine();
			public float waitUntil;
			public Coroutine waitFor;
			public bool endOfFrame;
			public int lastStepFrame = -1;
		}

		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		private static readonly List<Routine> routines = new List<Routine>();

		private static readonly List<Object> pendingDestroy = new List<Object>();

		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static void RunFrame()
		{
			Time.frameCount++;
			Time.time += Time.deltaTime;
			List<MonoBehaviour> live = behaviours.FindAll(b => b.awoken && b.isActiveAndEnabled);
			foreach (MonoBehaviour mb in live)
			{
				if (!mb.started && !mb.destroyed)
				{
					mb.started = true;
					Send(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in live)
			{
				if (!mb.destroyed && mb.isActiveAndEnabled)
				{
					Send(mb, "Update");
				}
			}
			StepRoutines(false);
			foreach (MonoBehaviour mb in live)
			{
				if (!mb.destroyed && mb.isActiveAndEnabled)
				{
					Send(mb, "LateUpdate");
				}
			}
			// WaitForEndOfFrame routines resume here, before OnGUI, while Unity resumes them after
			// rendering and OnGUI.
			StepRoutines(true);
			GUI.labels.Clear();
			// OnGUI is sent once per frame here, while Unity can call it several times a frame,
			// once per GUI event.
			foreach (MonoBehaviour mb in live)
			{
				if (!mb.destroyed && mb.isActiveAndEnabled)
				{
					Send(mb, "OnGUI");
				}
			}
			List<Object> toDestroy = new List<Object>(pendingDestroy);
			pendingDestroy.Clear();
			foreach (Object o in toDestroy)
			{
				DestroyNow(o);
			}
		}

		public static void RunFrames(int _count)
		{
			for (int i = 0; i < _count; i++)
			{
				RunFrame();
			}
		}

		/// <summary>
		/// Runs frames until _done is true or _maxFrames have run; returns _done's last answer.
		/// Each frame sleeps a millisecond so worker threads get the processor.
		/// </summary>
		public static bool RunUntil(Func<bool> _done, int _maxFrames = 1000000)
		{
			for (int i = 0; i < _maxFrames; i++)
			{
				if (_done())
				{
					return true;
				}
				RunFrame();
				System.Threading.Thread.Sleep(1);
			}
			return _done();
		}

		internal static void Register(MonoBehaviour _mb)
		{
			behaviours.Add(_mb);
			if (_mb.gameObject.activeInHierarchy)
			{
				Wake(_mb);
			}
		}

		private static void Wake(MonoBehaviour _mb)
		{
			_mb.awoken = true;
			Send(_mb, "Awake");
			if (_mb.enabled && !_mb.destroyed && _mb.gameObject.activeInHierarchy)
			{
				Send(_mb, "OnEnable");
			}
		}

		internal static void ActiveChanged(GameObject _go, bool _active)
		{
			foreach (MonoBehaviour mb in _go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (mb.gameObject.activeInHierarchy != _active)
				{
					continue;
				}
				if (_active && !mb.awoken)
				{
					Wake(mb);
				}
				else if (mb.awoken && mb.enabled)
				{
					Send(mb, _active ? "OnEnable" : "OnDisable");
				}
			}
		}

		internal static void Send(MonoBehaviour _mb, string _message)
		{
			MethodInfo method = FindMethod(_mb.GetType(), _message);
			if (method == null)
			{
				return;
			}
			try
			{
				IEnumerator routine = method.Invoke(_mb, null) as IEnumerator;
				if (routine != null)
				{
					StartCoroutine(_mb, routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine("Exception in " + _mb.GetType().Name + "." + _message + ": " + e.InnerException);
			}
		}

		private static MethodInfo FindMethod(Type _type, string _name)
		{
			string key = _type.FullName + ":" + _name;
			lock (methods)
			{
				MethodInfo method;
				if (!methods.TryGetValue(key, out method))
				{
					for (Type t = _type; t != null && method == null; t = t.BaseType)
					{
						method = t.GetMethod(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					}
					methods[key] = method;
				}
				return method;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine)
		{
			Routine r = new Routine();
			r.owner = _owner;
			r.stack.Push(_routine);
			routines.Add(r);
			Step(r);
			return r.handle;
		}

		internal static void StopAllCoroutines(MonoBehaviour _owner)
		{
			routines.RemoveAll(r => r.owner == _owner);
		}

		private static void StepRoutines(bool _endOfFrame)
		{
			foreach (Routine r in routines.ToArray())
			{
				// A routine whose GameObject is inactive only pauses here and resumes on
				// reactivation, while Unity stops such coroutines when the GameObject is
				// deactivated.
				if (r.handle.isDone || r.endOfFrame != _endOfFrame || r.lastStepFrame == Time.frameCount
					|| !r.owner.gameObject.activeInHierarchy || Time.time < r.waitUntil || (r.waitFor != null && !r.waitFor.isDone))
				{
					continue;
				}
				Step(r);
			}
			routines.RemoveAll(r => r.handle.isDone);
		}

		private static void Step(Routine _r)
		{
			_r.lastStepFrame = Time.frameCount;
			_r.endOfFrame = false;
			_r.waitFor = null;
			_r.waitUntil = 0f;
			while (_r.stack.Count > 0)
			{
				IEnumerator top = _r.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Console.WriteLine("Exception in coroutine of " + _r.owner.GetType().Name + ": " + e);
					break;
				}
				if (!moved)
				{
					_r.stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					_r.stack.Push((IEnumerator)current);
					continue;
				}
				if (current is WaitForSeconds)
				{
					_r.waitUntil = Time.time + ((WaitForSeconds)current).seconds;
				}
				else if (current is WaitForEndOfFrame)
				{
					_r.endOfFrame = true;
				}
				else if (current is Coroutine)
				{
					_r.waitFor = (Coroutine)current;
				}
				return;
			}
			_r.handle.isDone = true;
		}

		internal static void Destroy(Object _o)
		{
			if (!pendingDestroy.Contains(_o))
			{
				pendingDestroy.Add(_o);
			}
		}

		internal static void DestroyNow(Object _o)
		{
			if (ReferenceEquals(_o, null) || _o.destroyed)
			{
				return;
			}
			GameObject go = _o as GameObject;
			if (go != null)
			{
				for (int i = go.transform.childCount - 1; i >= 0; i--)
				{
					DestroyNow(go.transform.GetChild(i).gameObject);
				}
				foreach (Component c in go.components.ToArray())
				{
					DestroyNow(c);
				}
				if (go.transform.parent != null)
				{
					go.transform.parent.RemoveChild(go.transform);
				}
				go.destroyed = true;
				return;
			}
			MonoBehaviour mb = _o as MonoBehaviour;
			if (mb != null)
			{
				if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy)
				{
					Send(mb, "OnDisable");
				}
				if (mb.awoken)
				{
					Send(mb, "OnDestroy");
				}
				behaviours.Remove(mb);
				StopAllCoroutines(mb);
			}
			Component comp = _o as Component;
			if (comp != null && !(comp is Transform))
			{
				comp.gameObject.components.Remove(comp);
			}
			_o.destroyed = true;
		}
	}
}
