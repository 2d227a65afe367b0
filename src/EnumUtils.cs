using System;
using System.Collections.Generic;

public static class EnumUtils
{
	private static readonly Dictionary<Enum, string> names = new Dictionary<Enum, string>();

	public static T Parse<T>(string _name, T _default, bool _ignoreCase = false) where T : struct
	{
		T result;
		// IsDefined also rejects numeric strings such as "7", which TryParse accepts for any
		// number. Null or unknown names give _default.
		if (_name != null && Enum.TryParse(_name, _ignoreCase, out result) && Enum.IsDefined(typeof(T), result))
		{
			return result;
		}
		return _default;
	}

	public static T Parse<T>(string _name, bool _ignoreCase = false) where T : struct
	{
		// Throws on a null or unknown name instead of falling back.
		return (T)Enum.Parse(typeof(T), _name, _ignoreCase);
	}

	public static string ToStringCached<T>(this T _value) where T : struct
	{
		// The enum is boxed into a shared dictionary, so each value is formatted once. The lock
		// guards callers on different threads.
		Enum key = (Enum)(object)_value;
		lock (names)
		{
			string name;
			if (!names.TryGetValue(key, out name))
			{
				name = key.ToString();
				names[key] = name;
			}
			return name;
		}
	}
}
