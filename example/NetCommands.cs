// The `net` command: a server and one joined client in one process, as a local game with one
// joined player runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using EasyAntiCheat.Client.Hydra;
using UnityEngine;
using UnityEngine.Networking;

public static class NetCommands
{
	public static int RunNet()
	{
		Console.WriteLine("--- packages over a connection");
		ClientInfo cInfo = new ClientInfo();
		cInfo.playerId = "Player_1";
		NetworkLink serverLink = new NetworkLink();
		NetworkLink clientLink = new NetworkLink();
		// Pairs the two links so what either side sends arrives at the other.
		NetworkConnection.Link(serverLink, clientLink);
		cInfo.network = serverLink;
		NetConnectionRPC onServer = new NetConnectionRPC(0, cInfo, null, cInfo.playerId);
		NetConnectionRPC onClient = new NetConnectionRPC(0, null, clientLink, null);
		serverLink.netConnections = new INetConnection[] { onServer };
		clientLink.netConnections = new INetConnection[] { onClient };

		Send("client -> server, small batch", onClient, onServer, Payload(10, false), Payload(200, false), Payload(60, false));
		Send("client -> server, large batch", onClient, onServer, Payload(4000, false));
		Send("server -> client, small batch", onServer, onClient, Payload(30, true), Payload(100, true));
		Send("server -> client, large batch", onServer, onClient, Payload(5000, true));
		PrintStats("server", onServer.GetStats());
		PrintStats("client", onClient.GetStats());
		onServer.Disconnect();
		onClient.Disconnect();
		// Waits up to 2000 frames for the connection threads, named with NCR_, to end.
		EngineLoop.RunUntil(() => CountThreads("NCR_") == 0, 2000);
		Console.WriteLine("after Disconnect: connection threads running: " + CountThreads("NCR_"));

		Console.WriteLine("--- anti-cheat: server and one joined client");
		new GameObject("GameManager").AddComponent<GameManager>();
		LocalPlayerUI playerUI = new GameObject("LocalPlayerUI").AddComponent<LocalPlayerUI>();
		EngineLoop.RunFrame();
		GamePrefs.Set(EnumGamePrefs.EACEnabled, true);
		ConnectionManager cm = ConnectionManager.Instance;
		cm.StartServer();
		GameServerInfo serverInfo = new GameServerInfo();
		// The server info carries the anti-cheat flag from the prefs, so the client joins with
		// anti-cheat on.
		serverInfo.SetValue(GameInfoBool.EACEnabled, GamePrefs.GetBool(EnumGamePrefs.EACEnabled));
		cm.Connect(serverInfo, "Alice");
		ClientInfo joined = cm.Clients.List[0];
		bool authenticated = EngineLoop.RunUntil(() => joined.acAuthDone, 600);
		Console.WriteLine("client " + joined.playerId + " authenticated: " + authenticated);
		EACServer.Instance.ReportPlayer(joined, joined.playerId, (int)EasyAntiCheat.Server.Scout.PlayerReportCategory.Aimbot, "suspicious aim");
		// Marking a violation is tried only on an authenticated client.
		if (authenticated)
		{
			Console.WriteLine("marking the client as violating");
			Runtime.MarkViolating("memory modified");
			bool kicked = EngineLoop.RunUntil(() => cm.Clients.List.Count == 0, 600);
			Console.WriteLine("client kicked: " + kicked + ", clients left: " + cm.Clients.List.Count);
			XUiController box = playerUI.xui.FindWindowGroupByName(XUiC_MessageBoxWindowGroup.ID);
			Console.WriteLine("message box open: {0}, title '{1}', text '{2}'", playerUI.windowManager.IsWindowOpen(XUiC_MessageBoxWindowGroup.ID),
				((XUiV_Label)box.GetChildById("title").ViewComponent).Text, ((XUiV_Label)box.GetChildById("text").ViewComponent).Text.Replace("\n", " / "));
		}
		cm.Disconnect();
		EngineLoop.RunUntil(() => CountThreads("NCR_") == 0, 2000);
		return 0;
	}

	private static byte[] Payload(int _size, bool _random)
	{
		byte[] data = new byte[_size];
		// Seeding with the size makes the bytes the same on every run. The non-random form repeats
		// 0..6, so size 10 gives 0,1,2,3,4,5,6,0,1,2.
		System.Random rnd = new System.Random(_size);
		for (int i = 0; i < _size; i++)
		{
			data[i] = _random ? (byte)rnd.Next(256) : (byte)(i % 7);
		}
		return data;
	}

	private static void Send(string _title, INetConnection _from, INetConnection _to, params byte[][] _payloads)
	{
		// Counters are read before sending, so the printed byte count covers this batch alone.
		int batchesBefore = _to.GetStats().BatchesReceived;
		int bytesBefore = _to.GetStats().BytesReceived;
		foreach (byte[] payload in _payloads)
		{
			_from.AddToSendQueue(NetPackageManager.GetPackage<NetPackageEAC>().Setup(payload.Length, payload));
		}
		// Flushed once after all payloads are queued, so they go out as the one batch the title
		// names.
		_from.FlushSendQueue();
		List<NetPackage> arrived = new List<NetPackage>();
		List<NetPackage> buf = new List<NetPackage>();
		EngineLoop.RunUntil(() =>
		{
			_to.GetPackages(buf);
			arrived.AddRange(buf);
			// Waits until as many packages as were sent have arrived, or 2000 frames.
			return arrived.Count >= _payloads.Length;
		}, 2000);
		Console.WriteLine("{0}: {1} packages arrived, batch {2} bytes on the wire", _title, arrived.Count, _to.GetStats().BytesReceived - bytesBefore);
		for (int i = 0; i < arrived.Count; i++)
		{
			NetPackageEAC p = (NetPackageEAC)arrived[i];
			// The bound covers more packages arriving than were sent. Contents are compared in
			// arrival order, byte by byte.
			bool same = i < _payloads.Length && ((IStructuralEquatable)p.data).Equals(_payloads[i], StructuralComparisons.StructuralEqualityComparer);
			Console.WriteLine("  {0} package, {1} bytes, same as sent: {2}", p.GetPackageId().ToStringCached(), p.length, same);
		}
	}

	private static void PrintStats(string _side, NetConnectionStatistics _stats)
	{
		Console.WriteLine("{0} stats: sent {1} packages ({2} bytes) in {3} batches ({4} bytes), received {5} packages ({6} bytes) in {7} batches ({8} bytes)", _side,
			_stats.PackagesSent, _stats.PackageBytesSent, _stats.BatchesSent, _stats.BytesSent,
			_stats.PackagesReceived, _stats.PackageBytesReceived, _stats.BatchesReceived, _stats.BytesReceived);
	}

	private static int CountThreads(string _prefix)
	{
		int count = 0;
		// Locked while enumerating because threads change ActiveThreads from other threads, and
		// enumerating a dictionary during a change throws.
		lock (ThreadManager.ActiveThreads)
		{
			foreach (string name in ThreadManager.ActiveThreads.Keys)
			{
				if (name.StartsWith(_prefix))
				{
					count++;
				}
			}
		}
		return count;
	}
}
