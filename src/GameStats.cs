using System.Collections.Generic;

// The running game's switches; an unset one is off.
public static class GameStats
{
	public static bool GetBool(EnumGameStats _stat)
	{
		bool value;
		return GameStats.values.TryGetValue(_stat, out value) && value;
	}

	public static void Set(EnumGameStats _stat, bool _value)
	{
		GameStats.values[_stat] = _value;
	}

	private static Dictionary<EnumGameStats, bool> values = new Dictionary<EnumGameStats, bool>();
}
