using System;
using System.Globalization;
using UnityEngine;

// Parses the values of config files, culture-invariant.
public static class StringParsers
{
	public static bool ParseBool(string _input)
	{
		return bool.Parse(_input.Trim());
	}

	public static float ParseFloat(string _input)
	{
		return float.Parse(_input, NumberStyles.Any, CultureInfo.InvariantCulture);
	}

	// Parses _input from _startIndex up to _endIndex (inclusive; -1 for the end of the string).
	public static bool TryParseFloat(string _input, out float _result, int _startIndex, int _endIndex, NumberStyles _style)
	{
		int end = _endIndex < 0 ? _input.Length - 1 : _endIndex;
		return float.TryParse(_input.Substring(_startIndex, end - _startIndex + 1), _style, CultureInfo.InvariantCulture, out _result);
	}

	// "r,g,b" or "r,g,b,a", each 0 to 255.
	public static Color32 ParseColor32(string _input)
	{
		string[] parts = _input.Split(',');
		if (parts.Length < 3)
		{
			throw new FormatException("Not a colour: '" + _input + "'");
		}
		byte a = parts.Length > 3 ? byte.Parse(parts[3].Trim()) : (byte)255;
		return new Color32(byte.Parse(parts[0].Trim()), byte.Parse(parts[1].Trim()), byte.Parse(parts[2].Trim()), a);
	}
}
