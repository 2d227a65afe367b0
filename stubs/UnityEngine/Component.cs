// Stand-in for the engine's UnityEngine.Component: belongs to one GameObject.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public override string name
		{
			get { return owner != null ? owner.name : base.name; }
			set
			{
				if (owner != null)
				{
					owner.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public T GetComponent<T>() where T : class
		{
			return owner.GetComponent<T>();
		}

		// The component whose class has the given name.
		public Component GetComponent(string _type)
		{
			foreach (Component c in owner.components)
			{
				if (c.GetType().Name == _type && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>(bool _includeInactive = false) where T : class
		{
			return owner.GetComponentInChildren<T>(_includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool _includeInactive = false) where T : class
		{
			return owner.GetComponentsInChildren<T>(_includeInactive);
		}
	}
}
