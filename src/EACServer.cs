/*
 * Runs the Easy Anti-Cheat server and its player-report service on a host, but only when the
 * EACEnabled game preference is set. OnStartAsServer stores the kick and authentication callbacks,
 * configures library logging, and creates the server and Scout objects. StopServer disposes both
 * objects and also runs when the singleton is destroyed. Clients are registered and freed around
 * their connections, and PushMessage hands their incoming packages to the server. Each frame,
 * Update lets the server process client updates and then sends each connected client its queued
 * messages. Library status callbacks arrive in UserStatusHandler, which turns kick requests into
 * ban or violation kicks and passes successful authentication to the stored callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EasyAntiCheat.Server;
using EasyAntiCheat.Server.Hydra;
using EasyAntiCheat.Server.Scout;
using UnityEngine;

public class EACServer : SingletonMonoBehaviour<EACServer>
{
	private const string sGameProductName = "7 Days To Die";

	/// <summary>
	/// Stored even when EAC stays disabled; invoked only from UserStatusHandler.
	/// </summary>
	private AuthenticationSuccessfulCallbackDelegate authSuccessfulDelegate;
	private KickPlayerDelegate kickPlayerDelegate;
	/// <summary>
	/// Null while EAC is off or stopped. RegisterUser, FreeUser, PushMessage and Update check it
	/// and do nothing, or only warn, when it is null.
	/// </summary>
	private EasyAntiCheatServer<ClientInfo> server;
	private bool debugEac;
	/// <summary>
	/// Shared by both PopMessages overloads and by every client, so empty pops from all clients add
	/// to one count.
	/// </summary>
	private int debugEacFalseCount;
	private float debugEacNextOutput;
	private Scout eacScout;

	protected override void singletonDestroy()
	{
		StopServer();
	}

	/// <summary>
	/// The delegates are assigned before the preference check, so they are replaced even when EAC
	/// stays off.
	/// </summary>
	public void OnStartAsServer(AuthenticationSuccessfulCallbackDelegate _authSuccessfulDelegate, KickPlayerDelegate _kickPlayerDelegate)
	{
		authSuccessfulDelegate = _authSuccessfulDelegate;
		kickPlayerDelegate = _kickPlayerDelegate;

		if (GamePrefs.GetBool(EnumGamePrefs.EACEnabled))
		{
			Log.Out("[EAC] Starting EAC server");
			// INFO is the default level. Any debugeac value raises it to DEBUG, and "verbose" also
			// enables per-message logs.
			EasyAntiCheat.Server.Log.Level = EasyAntiCheat.Server.LogLevel.INFO;
			string debugEacValue = GameUtils.GetLaunchArgument("debugeac");
			if (debugEacValue != null)
			{
				EasyAntiCheat.Server.Log.Level = EasyAntiCheat.Server.LogLevel.DEBUG;
				if (debugEacValue == "verbose")
				{
					debugEac = true;
				}
			}
			// Library messages are routed to ServerLogHandler, which maps library levels onto the
			// game log.
			EasyAntiCheat.Server.Log.SetOut(ServerLogHandler);
			EasyAntiCheat.Server.Log.TimestampFormat = null;

			server = new EasyAntiCheatServer<ClientInfo>(UserStatusHandler, sGameProductName);

			eacScout = new Scout();
		}
	}

	/// <summary>
	/// Each object is disposed and set to null on its own, so a second call after a stop does
	/// nothing.
	/// </summary>
	public void StopServer()
	{
		if (server != null)
		{
			Log.Out("[EAC] Stopping EAC server");
			server.Dispose();
			server = null;
		}

		if (eacScout != null)
		{
			Log.Out("[EAC] Stopping EAC scout service");
			eacScout.Dispose();
			eacScout = null;
		}
	}

	private void ServerLogHandler(EasyAntiCheat.Server.LogLevel _level, string _message)
	{
		// INFO, DEBUG and CRITICAL go to the plain log. There is no default case, so any level not
		// listed produces no output.
		switch (_level)
		{
			case EasyAntiCheat.Server.LogLevel.INFO:
			case EasyAntiCheat.Server.LogLevel.DEBUG:
			case EasyAntiCheat.Server.LogLevel.CRITICAL: Log.Out(string.Format("[EAC] Log: {0}", _message)); break;
			case EasyAntiCheat.Server.LogLevel.WARNING: Log.Warning(string.Format("[EAC] Log: {0}", _message)); break;
			case EasyAntiCheat.Server.LogLevel.ERROR: Log.Error(string.Format("[EAC] Log: {0}", _message)); break;
		}
	}

	protected void UserStatusHandler(ClientStatusUpdate<ClientInfo> userStatus)
	{
		Log.Out(string.Format("[EAC] UserStatusHandler callback. Status: {0} ReqKick: {1} Message: {2}",
				userStatus.Status.ToStringCached<ClientStatus>(), userStatus.RequiresKick, userStatus.Message));
		ClientInfo client = userStatus.Client;
		// A status update with no matching client is only logged.
		if (client != null)
		{
			if (userStatus.RequiresKick)
			{
				// Kick requests are ignored when no kick delegate was supplied.
				if (kickPlayerDelegate != null)
				{
					DateTime? endBan;
					// A ban with no end date is passed with DateTime.MaxValue as its end. A kick
					// without a ban becomes EacViolation with a default DateTime.
					if (userStatus.IsBanned(out endBan))
					{
						if (endBan.HasValue)
						{
							kickPlayerDelegate(client, new GameUtils.KickPlayerData(GameUtils.EKickReason.EacBan, (int)userStatus.Status, endBan.Value, userStatus.Message));
						}
						else
						{
							kickPlayerDelegate(client, new GameUtils.KickPlayerData(GameUtils.EKickReason.EacBan, (int)userStatus.Status, DateTime.MaxValue, userStatus.Message));
						}
					}
					else
					{
						kickPlayerDelegate(client, new GameUtils.KickPlayerData(GameUtils.EKickReason.EacViolation, (int)userStatus.Status, new DateTime(), userStatus.Message));
					}
				}
			}
			else
			{
				// Among statuses that need no kick, only Authenticated triggers the success
				// callback; all others are only logged.
				if (userStatus.Status == ClientStatus.Authenticated)
				{
					authSuccessfulDelegate(client);
				}
			}
		}
		else
		{
			Log.Out("[EAC] User unknown");
		}
	}

	public void RegisterUser(ClientInfo _client)
	{
		if (server != null)
		{
			Log.Out("[EAC] Registering user: " + _client.ToString());
			// The ClientInfo object is passed as the client handle, and the same object is used
			// later to push, pop and unregister that client's messages.
			server.RegisterClient(_client, _client.playerId, _client.ip, _client.ownerId, _client.playerName, EasyAntiCheat.Server.PlayerRegisterFlags.None);
		}
	}

	public void FreeUser(ClientInfo _client)
	{
		// Exceptions from unregistering are caught and logged, so freeing a client never throws to
		// the caller.
		try
		{
			if (server != null)
			{
				Log.Out("[EAC] FreeUser: " + _client.ToString());
				server.UnregisterClient(_client);            
			}
		}
		catch (Exception e)
		{
			Log.Out("[EAC] FreeUser exception: " + e);
		}
	}

	public void PushMessage(ClientInfo _cInfo, byte[] _data)
	{
		if (server != null)
		{
			if (debugEac)
			{
				Log.Out("[EAC] PushNetworkMessage (len={0}, from={1})", _data.Length, _cInfo.playerId);
			}
			server.PushNetworkMessage(_cInfo, _data, _data.Length);
		}
		else
		{
			Log.Warning("[EAC] Server: Received EAC package but EAC was not initialized");
		}
	}

	public void ReportPlayer(ClientInfo _reportingPlayer, string _reportedPlayerGuid, int _reason, string _message)
	{
		if (eacScout != null)
		{
			// The integer reason is cast to PlayerReportCategory, the same integer values that
			// EACClient.GetPlayerReportCategories exposes.
			PlayerReportCategory reportReason = (PlayerReportCategory) _reason;
			Log.Out("[EAC] Reporting user: " + _reportedPlayerGuid + " - reason: " + reportReason.ToStringCached() + " - message: " + _message + " - report from: " + _reportingPlayer.ToString());
			eacScout.SendPlayerReport(_reportedPlayerGuid, _reportingPlayer.playerId, reportReason, _message);
		}
	}

	protected void Update()
	{
		if (server != null)
		{
			// The server processes pending client work before the queued messages are drained.
			server.HandleClientUpdates();

			byte[] buffer;
			int length;
			ReadOnlyCollection<ClientInfo> clients = ConnectionManager.Instance.Clients.List;
			// Each client's loop ends with one empty pop, so with verbose logging on, 10 connected
			// clients add 10 to the shared empty count every frame and reach 100 after about 10
			// frames.
			for (int i = 0; i < clients.Count; i++)
			{
				ClientInfo client = clients[i];
				while (PopMessages(client, out buffer, out length))
				{
					client.SendPackage(NetPackageManager.GetPackage<NetPackageEAC>().Setup(length, buffer));
				}
			}
		}
	}

	/// <summary>
	/// Pops the next message for any client and reports which client it belongs to. It applies the
	/// same logging throttle as the per-client overload.
	/// </summary>
	protected bool PopMessages(out ClientInfo _cInfo, out byte[] _buffer, out int _length)
	{
		bool haveData = server.PopNetworkMessage(out _cInfo, out _buffer, out _length);
		if (debugEac)
		{
			bool needOut = haveData;
			if (!haveData)
			{
				debugEacFalseCount++;
				if (debugEacFalseCount >= 100)
				{
					needOut = true;
				}
				else if (debugEacNextOutput < Time.time)
				{
					needOut = true;
				}
			}
			if (needOut)
			{
				// A length of -1 and a player id of "-" mean nothing was popped.
				Log.Out("[EAC] PopNetworkMessage (result={0}, len={1}, for={2}); false outputs skipped={3}", haveData, haveData ? _length : -1, haveData ? _cInfo.playerId : "-", debugEacFalseCount);
				debugEacFalseCount = 0;
				debugEacNextOutput = Time.time + 10f;
			}
		}
		return haveData;
	}

	/// <summary>
	/// Pops only messages addressed to the given client; Update uses this overload.
	/// </summary>
	protected bool PopMessages(ClientInfo _cInfo, out byte[] _buffer, out int _length)
	{
		bool haveData = server.PopNetworkMessage(_cInfo, out _buffer, out _length);
		if (debugEac)
		{
			bool needOut = haveData;
			if (!haveData)
			{
				debugEacFalseCount++;
				if (debugEacFalseCount >= 100)
				{
					needOut = true;
				}
				else if (debugEacNextOutput < Time.time)
				{
					needOut = true;
				}
			}
			if (needOut)
			{
				Log.Out("[EAC] PopNetworkMessage({2}) (result={0}, len={1}); false outputs skipped={3}", haveData, haveData ? _length : -1, _cInfo.playerId, debugEacFalseCount);
				debugEacFalseCount = 0;
				debugEacNextOutput = Time.time + 10f;
			}
		}
		return haveData;
	}
}
