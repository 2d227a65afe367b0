// Stand-in for the engine's UnityEngine.Resources: there are no built-in assets, so Load finds
// only what the host put in assets.
namespace UnityEngine
{
	public static class Resources
	{
		public static readonly System.Collections.Generic.Dictionary<string, Object> assets = new System.Collections.Generic.Dictionary<string, Object>();

		public static Object Load(string _path)
		{
			Object asset;
			assets.TryGetValue(_path, out asset);
			return asset;
		}

		public static void UnloadAsset(Object _asset)
		{
		}

		// An asset asked for by its type is missing art: a blank placeholder of that type.
		public static T Load<T>(string _path) where T : Object
		{
			T asset = (T)System.Activator.CreateInstance(typeof(T), true);
			asset.name = _path.Substring(_path.LastIndexOf('/') + 1);
			return asset;
		}
	}
}
