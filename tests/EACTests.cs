using System;
using System.Collections.Generic;
using EasyAntiCheat.Client.Hydra;
using UnityEngine;
using Xunit;

/// <summary>
/// Every log message is recorded so the tests can check what the server and client wrote.
/// </summary>
public class EACTests : IDisposable
{
	private readonly List<string> log = new List<string>();

	private readonly GameManager gameManager;

	private readonly LocalPlayerUI playerUI;

	public EACTests()
	{
		TestEnvironment.UseRepoData();
		Logger.Main.LogCallbacks += onLog;
		gameManager = new GameObject("GameManager").AddComponent<GameManager>();
		playerUI = new GameObject("LocalPlayerUI").AddComponent<LocalPlayerUI>();
		EngineLoop.RunFrame();
	}

	private void onLog(string _msg, string _trace, LogType _type)
	{
		// The list is locked here and in Logged, so a message added from another thread cannot
		// race the search.
		lock (log)
		{
			log.Add(_msg);
		}
	}

	private bool Logged(string _part)
	{
		lock (log)
		{
			return log.Exists(l => l.Contains(_part));
		}
	}

	public void Dispose()
	{
		// Disconnect runs before the singletons' objects are destroyed.
		ConnectionManager.Instance.Disconnect();
		UnityEngine.Object.DestroyImmediate(ConnectionManager.Instance.gameObject);
		UnityEngine.Object.DestroyImmediate(EACServer.Instance.gameObject);
		UnityEngine.Object.DestroyImmediate(EACClient.Instance.gameObject);
		UnityEngine.Object.DestroyImmediate(gameManager.gameObject);
		UnityEngine.Object.DestroyImmediate(playerUI.gameObject);
		Logger.Main.LogCallbacks -= onLog;
	}

	private static ClientInfo StartAndJoin(bool _eacEnabled)
	{
		GamePrefs.Set(EnumGamePrefs.EACEnabled, _eacEnabled);
		ConnectionManager.Instance.StartServer();
		GameServerInfo serverInfo = new GameServerInfo();
		serverInfo.SetValue(GameInfoBool.EACEnabled, _eacEnabled);
		ConnectionManager.Instance.Connect(serverInfo, "Tester");
		// Only one client joins, so it is the first in the list.
		return ConnectionManager.Instance.Clients.List[0];
	}

	[Fact]
	public void JoinedClientIsAuthenticatedAndKickedOnceViolating()
	{
		ClientInfo cInfo = StartAndJoin(true);

		// RunUntil gives up after 300 frames and returns false, which fails the assert.
		Assert.True(EngineLoop.RunUntil(() => cInfo.acAuthDone, 300));
		Assert.True(EACClient.Instance.IsAntiCheatEnabled());
		EACServer.Instance.ReportPlayer(cInfo, "OtherPlayer", (int)EasyAntiCheat.Server.Scout.PlayerReportCategory.Speedhack, "too fast");
		Assert.True(Logged("Report filed on OtherPlayer by " + cInfo.playerId + ": Speedhack, too fast"));

		Runtime.MarkViolating("memory modified");

		// The violation must remove the client from the server's list.
		Assert.True(EngineLoop.RunUntil(() => ConnectionManager.Instance.Clients.List.Count == 0, 300));
		Assert.True(Logged("Kicking player (EacViolation (1): memory modified)"));
		Assert.False(EACClient.Instance.IsAntiCheatEnabled());
		Assert.True(playerUI.windowManager.IsWindowOpen(XUiC_MessageBoxWindowGroup.ID));
		XUiController box = playerUI.xui.FindWindowGroupByName(XUiC_MessageBoxWindowGroup.ID);
		Assert.Equal("EAC: Integrity violation", ((XUiV_Label)box.GetChildById("title").ViewComponent).Text);
		Assert.Equal("memory modified\nYou can't play on servers protected by anti-cheat.", ((XUiV_Label)box.GetChildById("text").ViewComponent).Text);
		Assert.False(box.GetChildById("btnRight").ViewComponent.IsVisible);
	}

	[Fact]
	public void WithEacPrefOffNothingStartsAndNoOneIsAuthenticated()
	{
		ClientInfo cInfo = StartAndJoin(false);

		// 60 frames give anything that would start under the pref time to log.
		EngineLoop.RunFrames(60);

		Assert.False(cInfo.acAuthDone);
		Assert.False(Logged("[EAC] Starting EAC server"));
		Assert.False(Logged("[EAC] Registering user"));
		Assert.Single(ConnectionManager.Instance.Clients.List);
	}
}
