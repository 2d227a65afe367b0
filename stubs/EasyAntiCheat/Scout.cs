// Stand-in for the anti-cheat SDK's player report service: a filed report is written to the SDK log.
using System;

namespace EasyAntiCheat.Server.Scout
{
	public enum PlayerReportCategory
	{
		Other = 1,
		Aimbot = 2,
		Radar = 3,
		Speedhack = 4,
		Teleport = 5
	}

	public class Scout : IDisposable
	{
		public void SendPlayerReport(string _reportedGuid, string _reporterGuid, PlayerReportCategory _category, string _message)
		{
			EasyAntiCheat.Server.Log.Write(EasyAntiCheat.Server.LogLevel.INFO, "Report filed on " + _reportedGuid + " by " + _reporterGuid + ": " + _category + ", " + _message);
		}

		public void Dispose()
		{
		}
	}
}
