using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Culture-independent parsing of config values; _offset and _count pick a part of the string
/// (_count -1: to its end).
/// </summary>
public static class StringParsers
{
	private static string part(string _input, int _offset, int _count)
	{
		// The whole string is used as is, with no substring copy.
		if (_offset == 0 && _count < 0)
		{
			return _input;
		}
		// An _offset or _count past the end throws.
		return _count < 0 ? _input.Substring(_offset) : _input.Substring(_offset, _count);
	}

	/// <summary>
	/// NumberStyles.Any with the invariant culture reads "1.5" as 1.5 everywhere, and "1,5" as 15,
	/// the comma being a group separator.
	/// </summary>
	public static float ParseFloat(string _input, int _offset = 0, int _count = -1, NumberStyles _style = NumberStyles.Any)
	{
		return float.Parse(part(_input, _offset, _count), _style, CultureInfo.InvariantCulture);
	}

	public static bool TryParseFloat(string _input, out float _result, int _offset = 0, int _count = -1, NumberStyles _style = NumberStyles.Any)
	{
		return float.TryParse(part(_input, _offset, _count), _style, CultureInfo.InvariantCulture, out _result);
	}

	public static int ParseSInt32(string _input, int _offset = 0, int _count = -1, NumberStyles _style = NumberStyles.Integer)
	{
		return int.Parse(part(_input, _offset, _count), _style, CultureInfo.InvariantCulture);
	}

	public static bool TryParseSInt32(string _input, out int _result, int _offset = 0, int _count = -1, NumberStyles _style = NumberStyles.Integer)
	{
		return int.TryParse(part(_input, _offset, _count), _style, CultureInfo.InvariantCulture, out _result);
	}

	public static byte ParseUInt8(string _input, int _offset = 0, int _count = -1, NumberStyles _style = NumberStyles.Integer)
	{
		return byte.Parse(part(_input, _offset, _count), _style, CultureInfo.InvariantCulture);
	}

	public static bool ParseBool(string _input, int _offset = 0, int _count = -1, bool _ignoreCase = true)
	{
		bool result;
		if (!TryParseBool(_input, out result, _offset, _count, _ignoreCase))
		{
			throw new FormatException("Not a bool: " + _input);
		}
		return result;
	}

	public static bool TryParseBool(string _input, out bool _result, int _offset = 0, int _count = -1, bool _ignoreCase = true)
	{
		// Trimmed, so " True " passes; "1" or "yes" do not.
		string s = part(_input, _offset, _count).Trim();
		StringComparison comparison = _ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
		_result = false;
		if (s.Equals("true", comparison))
		{
			_result = true;
			return true;
		}
		return s.Equals("false", comparison);
	}

	/// <summary>
	/// "x,y" to a vector; the parts may carry spaces.
	/// </summary>
	public static Vector2 ParseVector2(string _input)
	{
		string[] parts = _input.Split(',');
		if (parts.Length != 2)
		{
			// A wrong part count gives zero, but a bad number still throws.
			return Vector2.zero;
		}
		return new Vector2(ParseFloat(parts[0].Trim()), ParseFloat(parts[1].Trim()));
	}

	// "r,g,b" or "r,g,b,a", each 0 to 255.
	public static Color32 ParseColor32(string _input)
	{
		string[] parts = _input.Split(',');
		if (parts.Length < 3)
		{
			throw new FormatException("Not a colour: '" + _input + "'");
		}
		// A fifth part is ignored; a value over 255 throws.
		byte a = parts.Length > 3 ? byte.Parse(parts[3].Trim()) : (byte)255;
		return new Color32(byte.Parse(parts[0].Trim()), byte.Parse(parts[1].Trim()), byte.Parse(parts[2].Trim()), a);
	}
}
