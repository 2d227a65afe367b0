// Stand-in for the engine's UnityEngine.Object: a name, an instance id, and the engine's
// "destroyed objects compare equal to null" rule.
namespace UnityEngine
{
	public class Object
	{
		private static int nextInstanceId = 1;

		private readonly int instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);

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

		public static void DestroyImmediate(Object _o, bool _allowDestroyingAssets = false)
		{
			EngineLoop.DestroyNow(_o);
		}
	}
}
