using System.IO;

/// <summary>
/// Finds named worlds and prefabs in the folders the game looks in: its own Data/ first, then the
/// user data folder.
/// </summary>
public static class PathAbstractions
{
	public enum EAbstractedLocationType
	{
		None,
		GameData,
		UserDataPath
	}

	public class SearchPaths
	{
		public readonly string GameDataFolder;

		public readonly string UserDataFolder;

		// Null for folders; the file extension otherwise.
		public readonly string Extension;

		public SearchPaths(string _gameDataFolder, string _userDataFolder, string _extension)
		{
			GameDataFolder = _gameDataFolder;
			UserDataFolder = _userDataFolder;
			Extension = _extension;
		}
	}

	public struct AbstractedLocation
	{
		public EAbstractedLocationType Type;

		public string Name;

		public string FullPath;

		public AbstractedLocation(EAbstractedLocationType _type, string _name, string _fullPath)
		{
			Type = _type;
			Name = _name;
			FullPath = _fullPath;
		}
	}

	public static readonly SearchPaths WorldsSearchPaths = new SearchPaths("Data/Worlds", "GeneratedWorlds", null);

	public static readonly SearchPaths PrefabsSearchPaths = new SearchPaths("Data/Prefabs", "LocalPrefabs", ".xml");

	public static AbstractedLocation GetLocation(SearchPaths _searchPaths, string _name)
	{
		// Worlds are folders and get no extension; a prefab "house" becomes "house.xml".
		string fileName = _name + (_searchPaths.Extension ?? "");
		string path = Utils.GetGameDir(_searchPaths.GameDataFolder) + "/" + fileName;
		// Game data is searched first, so it wins over a user entry of the same name.
		if (exists(path, _searchPaths))
		{
			return new AbstractedLocation(EAbstractedLocationType.GameData, _name, path);
		}
		string userDataFolder = GamePrefs.GetString(EnumGamePrefs.UserDataFolder);
		// Without a user data folder only game data is searched.
		if (!string.IsNullOrEmpty(userDataFolder))
		{
			path = userDataFolder + "/" + _searchPaths.UserDataFolder + "/" + fileName;
			if (exists(path, _searchPaths))
			{
				return new AbstractedLocation(EAbstractedLocationType.UserDataPath, _name, path);
			}
		}
		// Not found: Type None and a null FullPath.
		return new AbstractedLocation(EAbstractedLocationType.None, _name, null);
	}

	private static bool exists(string _path, SearchPaths _searchPaths)
	{
		// Worlds must exist as folders, prefabs as files.
		return _searchPaths.Extension == null ? Directory.Exists(_path) : File.Exists(_path);
	}
}
