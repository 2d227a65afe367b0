using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Extensions
{
	public static void RemoveAll<TKey, TValue>(this Dictionary<TKey, TValue> _dict, Predicate<TValue> _match)
	{
		// Keys are collected first, because removing from a Dictionary while enumerating it
		// throws.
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
		// An empty _value matches any string, since IndexOf returns 0.
		return _s.IndexOf(_value, StringComparison.OrdinalIgnoreCase) >= 0;
	}

	public static bool EqualsCaseInsensitive(this string _a, string _b)
	{
		return string.Equals(_a, _b, StringComparison.OrdinalIgnoreCase);
	}

	public static string ToCultureInvariantString(this float _value)
	{
		return _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	public static string ToCultureInvariantString(this Color _value)
	{
		return _value.ToString();
	}

	// Finds the transform named _name among all of _parent's descendants, depth first.
	public static Transform FindInChilds(this Transform _parent, string _name)
	{
		// _parent itself is not tested. A match deep under an earlier child wins over a direct
		// child further on.
		for (int i = 0; i < _parent.childCount; i++)
		{
			Transform child = _parent.GetChild(i);
			if (child.name == _name)
			{
				return child;
			}
			Transform found = child.FindInChilds(_name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static string ToCultureInvariantString(this UnityEngine.Vector2 _v)
	{
		// One decimal, invariant culture: (1.26, -3) gives "(1.3, -3.0)".
		return "(" + _v.x.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + ", " + _v.y.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + ")";
	}
}
