// Stand-in for the engine's UnityEngine.Resources: the assets the game ships are whatever the host
// has put there with Add; Load finds them by path.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// The host's part: an asset the engine would load from the game's Resources folders.
		public static void Add(string _path, Object _asset)
		{
			assets[_path] = _asset;
		}

		public static Object Load(string _path)
		{
			Object asset;
			return assets.TryGetValue(_path, out asset) ? asset : null;
		}

		public static void UnloadAsset(Object _asset)
		{
		}
	}
}
