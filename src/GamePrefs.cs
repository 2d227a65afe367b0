using System.Collections.Generic;

/// <summary>
/// The game's settings by name, as the launch or the menus set them.
/// </summary>
public static class GamePrefs
{
	private static readonly Dictionary<EnumGamePrefs, object> values = new Dictionary<EnumGamePrefs, object>
	{
		{ EnumGamePrefs.WorldGenSeed, "" },
		{ EnumGamePrefs.WorldGenSize, 8192 }
	};

	public static void Set(EnumGamePrefs _pref, string _value)
	{
		lock (values)
		{
			values[_pref] = _value;
		}
	}

	public static void Set(EnumGamePrefs _pref, int _value)
	{
		lock (values)
		{
			values[_pref] = _value;
		}
	}

	public static string GetString(EnumGamePrefs _pref)
	{
		lock (values)
		{
			object value;
			return values.TryGetValue(_pref, out value) && value != null ? value.ToString() : "";
		}
	}

	public static int GetInt(EnumGamePrefs _pref)
	{
		lock (values)
		{
			object value;
			return values.TryGetValue(_pref, out value) && value is int ? (int)value : 0;
		}
	}
}
