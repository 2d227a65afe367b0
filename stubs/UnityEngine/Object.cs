// Stand-in for the engine's UnityEngine.Object: a name, an instance id, and the engine's
// "destroyed objects compare equal to null" rule.
using System.Collections.Generic;
namespace UnityEngine
{
	public class Object
	{
		private static int nextInstanceId = 1;

		private int instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);

		internal bool destroyed;

		private string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public override bool Equals(object _other)
		{
			return this == _other as Object;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public static bool operator ==(Object _a, Object _b)
		{
			bool aNull = ReferenceEquals(_a, null) || _a.destroyed;
			bool bNull = ReferenceEquals(_b, null) || _b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(_a, _b);
		}

		public static bool operator !=(Object _a, Object _b)
		{
			return !(_a == _b);
		}

		public static implicit operator bool(Object _o)
		{
			return _o != null;
		}

		public static void Destroy(Object _o, float _t = 0f)
		{
			EngineLoop.Destroy(_o);
		}

		// A copy of the original's object with its children and components; references within the copied
		// objects point to the copies. Awake and OnEnable run on the copy's active behaviours.
		public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation)
		{
			Component component = _original as Component;
			GameObject source = component != null ? component.gameObject : (GameObject)_original;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = GameObject.CopyTree(source, copies);
			copy.transform.position = _position;
			copy.transform.rotation = _rotation;
			GameObject.LinkCopies(copies);
			return copies[_original];
		}

		internal Object CloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
			return copy;
		}

		public static void DestroyImmediate(Object _o, bool _allowDestroyingAssets = false)
		{
			EngineLoop.DestroyNow(_o);
		}
	}
}
