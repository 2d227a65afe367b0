using System.Collections.Generic;

// The game's settings, as the launch or the menus set them; an unset bool is false, an unset string
// empty and an unset int 0.
public static class GamePrefs
{
	private static readonly Dictionary<EnumGamePrefs, object> values = new Dictionary<EnumGamePrefs, object>
	{
		{ EnumGamePrefs.WorldGenSeed, "" },
		{ EnumGamePrefs.WorldGenSize, 8192 }
	};

	public static bool GetBool(EnumGamePrefs _pref)
	{
		lock (values)
		{
			object value;
			return values.TryGetValue(_pref, out value) && (bool)value;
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

	public static void Set(EnumGamePrefs _pref, bool _value)
	{
		lock (values)
		{
			values[_pref] = _value;
		}
	}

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
}
