using System.Collections.Generic;
using UnityEngine.Networking;

// Starts the server and the client side of a game, makes the connections of each client that
// joins, hands on the packages that arrive and flushes what is queued once a frame.
public class ConnectionManager : SingletonMonoBehaviour<ConnectionManager>
{
	/// <summary>
	/// Each side holds one connection per channel, indexed by channel number. Packages to the
	/// server go on channel 0.
	/// </summary>
	private const int ChannelCount = 2;

	public bool IsServer;

	public bool IsClient;

	public GameServerInfo LastGameServerInfo;

	public readonly ClientInfoCollection Clients = new ClientInfoCollection();

	private NetworkLink linkToServer;

	private INetConnection[] connectionToServer;

	private int nextPlayerId = 1;

	private readonly List<NetPackage> packages = new List<NetPackage>();

	public void StartServer()
	{
		IsServer = true;
		Log.Out("NET Server started");
		EACServer.Instance.OnStartAsServer(authenticationSuccessful, kickPlayer);
	}

	// Joins the server of this process over an in-process link of the engine's networking.
	public void Connect(GameServerInfo _serverInfo, string _playerName)
	{
		// Both link ends are joined before either side's connections are made. The client side has
		// no ClientInfo, and the server side gets its own in clientJoined.
		LastGameServerInfo = _serverInfo;
		IsClient = true;
		linkToServer = new NetworkLink();
		NetworkLink linkToClient = new NetworkLink();
		NetworkConnection.Link(linkToServer, linkToClient);
		connectionToServer = makeConnections(null, linkToServer, null);
		linkToServer.netConnections = connectionToServer;
		if (EACClient.Instance.IsAntiCheatUsedOnServer())
		{
			EACClient.Instance.OnConnectingToServer();
		}
		clientJoined(linkToClient, _playerName);
	}

	private void clientJoined(NetworkLink _link, string _playerName)
	{
		ClientInfo cInfo = new ClientInfo();
		// Ids go Player_1, Player_2, and so on, and are not reused after a client leaves.
		cInfo.playerId = "Player_" + nextPlayerId++;
		cInfo.ownerId = cInfo.playerId;
		cInfo.playerName = _playerName;
		cInfo.ip = "127.0.0.1";
		cInfo.network = _link;
		cInfo.netConnection = makeConnections(cInfo, null, cInfo.playerId);
		_link.netConnections = cInfo.netConnection;
		Clients.Add(cInfo);
		Log.Out("NET Client joined: " + cInfo);
		EACServer.Instance.RegisterUser(cInfo);
	}

	private static INetConnection[] makeConnections(ClientInfo _cInfo, INetworkClient _netClient, string _uniqueId)
	{
		INetConnection[] connections = new INetConnection[ChannelCount];
		for (int i = 0; i < ChannelCount; i++)
		{
			connections[i] = new NetConnectionRPC(i, _cInfo, _netClient, _uniqueId);
		}
		return connections;
	}

	public void SendToServer(NetPackage _package, bool _flush)
	{
		// Only valid after Connect, which creates connectionToServer.
		connectionToServer[0].AddToSendQueue(_package);
		if (_flush)
		{
			connectionToServer[0].FlushSendQueue();
		}
	}

	public void DisconnectClient(ClientInfo _cInfo)
	{
		// The anti-cheat user is freed before the client leaves the list and its connections
		// close.
		EACServer.Instance.FreeUser(_cInfo);
		Clients.Remove(_cInfo);
		for (int i = 0; i < _cInfo.netConnection.Length; i++)
		{
			_cInfo.netConnection[i].Disconnect();
		}
		((NetworkLink)_cInfo.network).Disconnect();
		Log.Out("NET Client disconnected: " + _cInfo);
	}

	// Leaves the game: the client leaves its server and the server stops.
	public void Disconnect()
	{
		if (IsClient)
		{
			for (int i = 0; i < connectionToServer.Length; i++)
			{
				connectionToServer[i].Disconnect();
			}
			linkToServer.Disconnect();
			EACClient.Instance.OnDisconnectedFromServer();
			IsClient = false;
		}
		if (IsServer)
		{
			// DisconnectClient removes the client from the live list, so index 0 is taken until
			// the list is empty.
			while (Clients.List.Count > 0)
			{
				DisconnectClient(Clients.List[0]);
			}
			EACServer.Instance.StopServer();
			IsServer = false;
		}
	}

	private void authenticationSuccessful(ClientInfo _cInfo)
	{
		_cInfo.acAuthDone = true;
		Log.Out("[EAC] Client authenticated: " + _cInfo);
	}

	private void kickPlayer(ClientInfo _cInfo, GameUtils.KickPlayerData _kickData)
	{
		Log.Out("Kicking player (" + _kickData + "): " + _cInfo);
		DisconnectClient(_cInfo);
	}

	protected void Update()
	{
		if (IsClient)
		{
			processPackages(connectionToServer);
		}
		// Iterates from the end because processing can kick a client, which removes it from the
		// list.
		for (int i = Clients.List.Count - 1; i >= 0; i--)
		{
			processPackages(Clients.List[i].netConnection);
		}
	}

	private void processPackages(INetConnection[] _connections)
	{
		for (int i = 0; i < _connections.Length; i++)
		{
			_connections[i].GetPackages(packages);
			for (int j = 0; j < packages.Count; j++)
			{
				packages[j].ProcessPackage();
			}
		}
		packages.Clear();
	}

	protected void LateUpdate()
	{
		// LateUpdate runs after every Update, so packages queued while processing go out in the
		// same frame.
		if (IsClient)
		{
			flush(connectionToServer);
		}
		for (int i = 0; i < Clients.List.Count; i++)
		{
			flush(Clients.List[i].netConnection);
		}
	}

	private static void flush(INetConnection[] _connections)
	{
		for (int i = 0; i < _connections.Length; i++)
		{
			_connections[i].FlushSendQueue();
		}
	}
}
