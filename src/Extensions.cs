using System;
using System.Collections.Generic;

public static class Extensions
{
	public static void RemoveAll<TKey, TValue>(this Dictionary<TKey, TValue> _dict, Predicate<TValue> _match)
	{
		List<TKey> keys = new List<TKey>();
		foreach (KeyValuePair<TKey, TValue> pair in _dict)
		{
			if (_match(pair.Value))
			{
				keys.Add(pair.Key);
			}
		}
		foreach (TKey key in keys)
		{
			_dict.Remove(key);
		}
	}

	public static bool ContainsCaseInsensitive(this string _s, string _value)
	{
		return _s.IndexOf(_value, StringComparison.OrdinalIgnoreCase) >= 0;
	}

	public static string ToCultureInvariantString(this UnityEngine.Vector2 _v)
	{
		return "(" + _v.x.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + ", " + _v.y.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + ")";
	}

	public static string ToCultureInvariantString(this float _f)
	{
		return _f.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
