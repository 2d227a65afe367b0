// Stand-in for the engine's UnityEngine.ScriptableObject: an asset object made by CreateInstance
// (constructors may be private, as the engine allows).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type _type)
		{
			return (ScriptableObject)Activator.CreateInstance(_type, true);
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
