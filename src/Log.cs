using System;
using UnityEngine;

public static class Log
{
	public static void Out(string _s)
	{
		Write(_s, LogType.Log);
	}

	public static void Out(string _format, params object[] _values)
	{
		// Braces in _format must be doubled, or string.Format throws.
		Write(string.Format(_format, _values), LogType.Log);
	}

	public static void Warning(string _s)
	{
		Write(_s, LogType.Warning);
	}

	public static void Warning(string _format, params object[] _values)
	{
		Write(string.Format(_format, _values), LogType.Warning);
	}

	public static void Error(string _s)
	{
		Write(_s, LogType.Error);
	}

	public static void Error(string _format, params object[] _values)
	{
		Write(string.Format(_format, _values), LogType.Error);
	}

	public static void Exception(Exception _e)
	{
		// The stack trace goes only to the listeners, not to the console.
		Write(_e.GetType().Name + ": " + _e.Message, LogType.Exception, _e.StackTrace);
	}

	private static void Write(string _msg, LogType _type, string _trace = "")
	{
		// Error, Assert and any other type get "ERR ".
		string prefix = _type == LogType.Log ? "INF " : _type == LogType.Warning ? "WRN " : _type == LogType.Exception ? "EXC " : "ERR ";
		string line = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + " " + prefix + _msg;
		Console.WriteLine(line);
		Logger.Main.SendToLogListeners(line, _trace, _type);
	}
}
