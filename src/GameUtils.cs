using System;

public static class GameUtils
{
	public enum EKickReason
	{
		EacViolation,
		EacBan
	}

	public struct KickPlayerData
	{
		public EKickReason reason;

		public int apiResponseEnum;

		public DateTime banUntil;

		public string customReason;

		public KickPlayerData(EKickReason _reason, int _apiResponseEnum, DateTime _banUntil, string _customReason)
		{
			reason = _reason;
			apiResponseEnum = _apiResponseEnum;
			banUntil = _banUntil;
			customReason = _customReason;
		}

		public override string ToString()
		{
			return string.Format("{0} ({1}): {2}", reason.ToStringCached(), apiResponseEnum, customReason);
		}
	}

	// The value of "-_name=value" on the command line, "" for a bare "-_name", null if absent.
	public static string GetLaunchArgument(string _name)
	{
		string prefix = "-" + _name;
		foreach (string arg in Environment.GetCommandLineArgs())
		{
			if (arg.EqualsCaseInsensitive(prefix))
			{
				return "";
			}
			if (arg.StartsWith(prefix + "=", StringComparison.OrdinalIgnoreCase))
			{
				return arg.Substring(prefix.Length + 1);
			}
		}
		return null;
	}
}
