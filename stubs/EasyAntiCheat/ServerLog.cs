// Stand-in for the anti-cheat SDK's server log: level, timestamp format and the handler lines go to.
using System;

namespace EasyAntiCheat.Server
{
	public enum LogLevel
	{
		DEBUG,
		INFO,
		WARNING,
		ERROR,
		CRITICAL
	}

	public enum PlayerRegisterFlags
	{
		None
	}

	public static class Log
	{
		public static LogLevel Level = LogLevel.INFO;

		public static string TimestampFormat = "yyyy-MM-dd HH:mm:ss";

		private static Action<LogLevel, string> output;

		public static void SetOut(Action<LogLevel, string> _output)
		{
			output = _output;
		}

		internal static void Write(LogLevel _level, string _message)
		{
			if (_level < Level || output == null)
			{
				return;
			}
			output(_level, TimestampFormat != null ? DateTime.Now.ToString(TimestampFormat) + " " + _message : _message);
		}
	}
}
