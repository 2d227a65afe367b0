// Stand-in for the engine's UnityEngine.GameObject: a named node holding a Transform and
// components; AddComponent wakes the component as the engine does (Awake, then OnEnable).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		private bool activeSelfFlag = true;

		/// <summary>
		/// Any string is accepted here, while Unity throws when the tag is not defined in its tag
		/// list.
		/// </summary>
		public string tag = "Untagged";

		/// <summary>
		/// Any int is accepted here, while Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string _name, params Type[] _components)
		{
			name = _name;
			Transform t = new Transform();
			t.owner = this;
			components.Add(t);
			foreach (Type type in _components)
			{
				AddComponent(type);
			}
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public bool activeSelf
		{
			get { return activeSelfFlag; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = transform.parent;
				return activeSelfFlag && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool _active)
		{
			if (activeSelfFlag == _active)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			activeSelfFlag = _active;
			if (wasActive != activeInHierarchy)
			{
				EngineLoop.ActiveChanged(this, _active);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type _type)
		{
			Component c = (Component)Activator.CreateInstance(_type, true);
			c.owner = this;
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				EngineLoop.Register(mb);
			}
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
			{
				T t = c as T;
				if (t != null && !c.destroyed)
				{
					return t;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() where T : class
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
			{
				T t = c as T;
				if (t != null && !c.destroyed)
				{
					list.Add(t);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool _includeInactive = false) where T : class
		{
			T[] all = GetComponentsInChildren<T>(_includeInactive);
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>(bool _includeInactive = false) where T : class
		{
			List<T> list = new List<T>();
			CollectInChildren(this, _includeInactive, list);
			return list.ToArray();
		}

		private static void CollectInChildren<T>(GameObject _go, bool _includeInactive, List<T> _list) where T : class
		{
			if (!_includeInactive && !_go.activeInHierarchy)
			{
				return;
			}
			_list.AddRange(_go.GetComponents<T>());
			for (int i = 0; i < _go.transform.childCount; i++)
			{
				CollectInChildren(_go.transform.GetChild(i).gameObject, _includeInactive, _list);
			}
		}

		internal static GameObject CopyTree(GameObject _source, Dictionary<Object, Object> _copies)
		{
			GameObject go = new GameObject(_source.name);
			go.activeSelfFlag = _source.activeSelfFlag;
			go.tag = _source.tag;
			go.layer = _source.layer;
			go.transform.localPosition = _source.transform.localPosition;
			go.transform.localRotation = _source.transform.localRotation;
			go.transform.localScale = _source.transform.localScale;
			_copies[_source] = go;
			_copies[_source.transform] = go.transform;
			foreach (Component c in _source.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component copy = (Component)c.CloneObject();
				copy.owner = go;
				MonoBehaviour mb = copy as MonoBehaviour;
				if (mb != null)
				{
					mb.awoken = false;
					mb.started = false;
				}
				go.components.Add(copy);
				_copies[c] = copy;
			}
			for (int i = 0; i < _source.transform.childCount; i++)
			{
				CopyTree(_source.transform.GetChild(i).gameObject, _copies).transform.SetParent(go.transform, false);
			}
			return go;
		}

		// Points the copied components' references to copied objects at the copies, gives each its own lists
		// and arrays, then wakes the copied behaviours.
		internal static void LinkCopies(Dictionary<Object, Object> _copies)
		{
			List<MonoBehaviour> woken = new List<MonoBehaviour>();
			foreach (KeyValuePair<Object, Object> pair in _copies)
			{
				Component copy = pair.Value as Component;
				if (copy == null || copy is Transform)
				{
					continue;
				}
				for (Type t = copy.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				{
					foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
					{
						object value = f.GetValue(copy);
						Object o = value as Object;
						Object mapped;
						if (!ReferenceEquals(o, null) && _copies.TryGetValue(o, out mapped))
						{
							f.SetValue(copy, mapped);
						}
						else if (value is Array)
						{
							f.SetValue(copy, ((Array)value).Clone());
						}
						else if (value is System.Collections.IList && value.GetType().IsGenericType)
						{
							f.SetValue(copy, Activator.CreateInstance(value.GetType(), value));
						}
					}
				}
				if (copy is MonoBehaviour)
				{
					woken.Add((MonoBehaviour)copy);
				}
			}
			foreach (MonoBehaviour mb in woken)
			{
				EngineLoop.Register(mb);
			}
		}
	}
}
