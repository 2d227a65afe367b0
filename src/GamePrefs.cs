using System.Collections.Generic;

// The game's settings; an unset bool is false and an unset string empty.
public static class GamePrefs
{
	public static bool GetBool(EnumGamePrefs _pref)
	{
		object value;
		return GamePrefs.values.TryGetValue(_pref, out value) && (bool)value;
	}

	public static string GetString(EnumGamePrefs _pref)
	{
		object value;
		return GamePrefs.values.TryGetValue(_pref, out value) ? (string)value : "";
	}

	public static void Set(EnumGamePrefs _pref, bool _value)
	{
		GamePrefs.values[_pref] = _value;
	}

	public static void Set(EnumGamePrefs _pref, string _value)
	{
		GamePrefs.values[_pref] = _value;
	}

	private static Dictionary<EnumGamePrefs, object> values = new Dictionary<EnumGamePrefs, object>();
}
