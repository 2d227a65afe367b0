// Stand-in for the engine's UnityEngine.Resources: there are no built-in assets, so Load finds
// nothing.
namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string _path)
		{
			return null;
		}

		public static void UnloadAsset(Object _asset)
		{
		}
	}
}
