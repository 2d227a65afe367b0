using System;
using System.IO;
using UnityEngine;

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

		public string customReason;

		public KickPlayerData(EKickReason _reason, int _apiResponseEnum, DateTime _banUntil, string _customReason)
		{
			reason = _reason;
			apiResponseEnum = _apiResponseEnum;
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

	/// <summary>
	/// 0xAARRGGBB to a colour; without _includeAlpha the colour is opaque.
	/// </summary>
	public static Color UIntToColor(uint _color, bool _includeAlpha)
	{
		float a = _includeAlpha ? ((_color >> 24) & 0xFF) / 255f : 1f;
		return new Color(((_color >> 16) & 0xFF) / 255f, ((_color >> 8) & 0xFF) / 255f, (_color & 0xFF) / 255f, a);
	}

	/// <summary>
	/// Writes the world's main.ttw: a header naming the chunk provider, with no chunks yet.
	/// </summary>
	public static void CreateRWGCountMainTTWFile(string _worldPath, EnumChunkProviderId _chunkProviderId)
	{
		using (BinaryWriter bw = new BinaryWriter(File.Create(_worldPath + "/main.ttw")))
		{
			bw.Write((byte)'t');
			bw.Write((byte)'t');
			bw.Write((byte)'w');
			bw.Write((byte)0);
			bw.Write(1);
			bw.Write((int)_chunkProviderId);
		}
	}
}
