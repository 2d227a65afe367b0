using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class NetConnectionTests
{
	/// <summary>
	/// The generator is seeded with the size, so each size always yields the same bytes. The i % 7
	/// pattern repeats, while the random bytes do not.
	/// </summary>
	private static byte[] Payload(int _size, bool _random)
	{
		byte[] data = new byte[_size];
		System.Random rnd = new System.Random(_size);
		for (int i = 0; i < _size; i++)
		{
			data[i] = _random ? (byte)rnd.Next(256) : (byte)(i % 7);
		}
		return data;
	}

	/// <summary>
	/// The server end holds the ClientInfo and the client end holds none. That is why packages
	/// arriving at the client have a null Sender.
	/// </summary>
	private static void Pair(string _playerId, out NetConnectionRPC _onServer, out NetConnectionRPC _onClient)
	{
		ClientInfo cInfo = new ClientInfo();
		cInfo.playerId = _playerId;
		NetworkLink serverLink = new NetworkLink();
		NetworkLink clientLink = new NetworkLink();
		NetworkConnection.Link(serverLink, clientLink);
		cInfo.network = serverLink;
		_onServer = new NetConnectionRPC(0, cInfo, null, _playerId);
		_onClient = new NetConnectionRPC(0, null, clientLink, null);
		serverLink.netConnections = new INetConnection[] { _onServer };
		clientLink.netConnections = new INetConnection[] { _onClient };
	}

	/// <summary>
	/// Returns whatever arrived within 1000 frames, even if that is fewer than were sent, and
	/// leaves the shortfall to the caller's asserts.
	/// </summary>
	private static List<NetPackage> SendAndReceive(INetConnection _from, INetConnection _to, params byte[][] _payloads)
	{
		foreach (byte[] payload in _payloads)
		{
			_from.AddToSendQueue(NetPackageManager.GetPackage<NetPackageEAC>().Setup(payload.Length, payload));
		}
		// The three small payloads are flushed together and the pattern alone, giving 2 batches
		// for 4 packages.
		_from.FlushSendQueue();
		List<NetPackage> arrived = new List<NetPackage>();
		List<NetPackage> buf = new List<NetPackage>();
		EngineLoop.RunUntil(() =>
		{
			_to.GetPackages(buf);
			arrived.AddRange(buf);
			return arrived.Count >= _payloads.Length;
		}, 1000);
		return arrived;
	}

	private static bool ThreadsRunning(string _suffix)
	{
		lock (ThreadManager.ActiveThreads)
		{
			return ThreadManager.ActiveThreads.ContainsKey("NCR_Reader_" + _suffix) || ThreadManager.ActiveThreads.ContainsKey("NCR_Writer_" + _suffix);
		}
	}

	// Without reading the finished batch from the writer stream's start nothing arrives at all.
	[Fact]
	public void PackagesArriveBothWaysInSmallAndDeflatedChunkedBatches()
	{
		NetConnectionRPC onServer, onClient;
		Pair("P_both", out onServer, out onClient);
		byte[][] small = { Payload(10, false), Payload(200, false), Payload(60, false) };
		byte[] pattern = Payload(4000, false);
		byte[] random = Payload(5000, true);

		List<NetPackage> atServer = SendAndReceive(onClient, onServer, small);
		atServer.AddRange(SendAndReceive(onClient, onServer, pattern));
		List<NetPackage> atClient = SendAndReceive(onServer, onClient, random);

		Assert.Equal(new[] { small[0], small[1], small[2], pattern }, atServer.ConvertAll(p => ((NetPackageEAC)p).data));
		Assert.Equal(random, ((NetPackageEAC)Assert.Single(atClient)).data);
		Assert.Null(atClient[0].Sender);
		Assert.Equal("P_both", atServer[0].Sender.playerId);

		NetConnectionStatistics stats = onServer.GetStats();
		Assert.Equal(4, stats.PackagesReceived);
		Assert.Equal(2, stats.BatchesReceived);
		// the 4000-byte batch went deflated: far fewer bytes than its packages hold
		Assert.True(stats.BytesReceived < 500, "bytes received " + stats.BytesReceived);
		Assert.Equal(1, onClient.GetStats().PackagesReceived);

		onServer.Disconnect();
		onClient.Disconnect();
		// The reader and writer threads of both ends must stop after Disconnect.
		Assert.True(EngineLoop.RunUntil(() => !ThreadsRunning("P_both_0") && !ThreadsRunning("0"), 1000));
	}

	[Fact]
	public void UnknownPackageTypeDisconnectsTheReader()
	{
		NetConnectionRPC onServer, onClient;
		Pair("P_bad", out onServer, out onClient);
		// This is a hand-built batch whose single package has an unknown type.
		MemoryStream batch = new MemoryStream();
		NetworkUtils.Write(batch, 1);
		NetworkUtils.Write(batch, (byte)0);
		NetworkUtils.Write(batch, (ushort)1);
		batch.WriteByte(200);
		byte[] data = MemoryPools.poolByte.Alloc((int)batch.Length);
		batch.ToArray().CopyTo(data, 0);

		onServer.AppendToReaderStream(data, (int)batch.Length);

		// The bad type must disconnect the server end and end its threads within 1000 frames.
		Assert.True(EngineLoop.RunUntil(() => onServer.IsDisconnected() && !ThreadsRunning("P_bad_0"), 1000));
		onClient.Disconnect();
	}
}
