/*
 * Wraps the Easy Anti-Cheat client runtime on non-dedicated game instances. Singleton creation
 * starts the runtime unless it is inactive or -noeac was passed; the launch and state callbacks
 * then set eacClientInitOk and eacViolation, which IsAntiCheatEnabled combines. The connection
 * methods reset the runtime's connection state and toggle connectedToServer. While that flag is
 * set, Update polls the runtime each frame and sends its queued outgoing messages to the server as
 * NetPackageEAC packages, and PushMessage feeds packages from the server back into the runtime. A
 * "debugeac" launch argument raises library logging, and the value "verbose" also adds per-message
 * logs that PopMessages throttles.
 */
using System;
using System.Collections.Generic;
using EasyAntiCheat.Client;
using EasyAntiCheat.Client.Hydra;
using EasyAntiCheat.Server.Scout;
using UnityEngine;

public class EACClient : SingletonMonoBehaviour<EACClient>
{
	/// <summary>
	/// Set only by a successful launch callback and never cleared here.
	/// </summary>
	private bool eacClientInitOk;
	/// <summary>
	/// Set by any state change other than Success and never cleared, so one violation keeps
	/// IsAntiCheatEnabled false for the rest of the session.
	/// </summary>
	private bool eacViolation;
	/// <summary>
	/// Gates polling in Update; set only when the runtime is initialized, but cleared on disconnect
	/// in every case.
	/// </summary>
	private bool connectedToServer;
	private bool debugEac;
	/// <summary>
	/// Counts empty pops since the last verbose log line; together with debugEacNextOutput it
	/// throttles how often empty results are logged.
	/// </summary>
	private int debugEacFalseCount;
	private float debugEacNextOutput;

	protected override void singletonDestroy()
	{
		// The runtime is only started on non-dedicated instances, so it is only released there.
		if (!GameManager.IsDedicatedServer)
		{
			Runtime.Release();
		}
	}
		
	protected override void singletonCreated()
	{
		if (!GameManager.IsDedicatedServer)
		{
			if (Runtime.IsActive() && !NoEacCmdlineArgument())
			{
				Log.Out("[EAC] Initializing ...");
				Runtime.Initialize(OnStateChange, OnLaunchCompleted, OnLaunchProgress);

				string debugEacValue = GameUtils.GetLaunchArgument("debugeac");
				// Any debugeac value raises the library log level; only the exact lowercase value
				// "verbose" enables per-message logging.
				if (debugEacValue != null)
				{
					EasyAntiCheat.Server.Log.Level = EasyAntiCheat.Server.LogLevel.DEBUG;
					if (debugEacValue == "verbose")
					{
						debugEac = true;
					}
				}
			}
			else
			{
				Log.Out("[EAC] Not loading, not started from launcher");
			}
		}
	}

	private bool NoEacCmdlineArgument()
	{
		string[] cmdlineArgs = Environment.GetCommandLineArgs();
		for (int i = 0; i < cmdlineArgs.Length; i++)
		{
			// Matches -noeac in any letter case at any position in the argument list.
			if (cmdlineArgs[i].EqualsCaseInsensitive("-noeac"))
			{
				return true;
			}
		}
		return false;
	}

	private void OnLaunchProgress(object sender, LoadProgressEventArgs eventArgs)
	{
	}

	private void OnLaunchCompleted(object sender, LoadCompletedEventArgs eventArgs)
	{
		if (eventArgs.Status == LoadResult.Success)
		{
			eacClientInitOk = true;
			Log.Out("[EAC] Initialized :: {0}", eventArgs.Message);
		}
		else
		{
			Log.Error("[EAC] Initialization failed :: {0}: {1}", eventArgs.Status.ToStringCached<LoadResult>(), eventArgs.Message);
		}
	}

	private void OnStateChange(object sender, StateChangedEventArgs eventArgs)
	{
		Log.Out("[EAC] State change");

		// Integrity and every other state type except Success set restricted, so they all share
		// the violation and warning path below.
		bool restricted = false;
		string eacWarningTitle = null;
		string eacWarningText = string.Empty;
		switch (eventArgs.Type)
		{
			case StateChangeType.Success:
				break;
			case StateChangeType.Integrity:
				restricted = true;
				eacWarningTitle = "EAC: " + Localization.Get("eacIntegrityViolation");
				eacWarningText = eventArgs.Message;
				Log.Error("[EAC] Integrity violation: {0}", eventArgs.Message);
				break;
			default:
				restricted = true;
				eacWarningTitle = "EAC: " + Localization.Get("eacUnknown");
				eacWarningText = string.Format("{0}: {1}", eventArgs.Type.ToStringCached<StateChangeType>(), eventArgs.Message);
				Log.Error("[EAC] Unhandled state: {0}, {1}", eventArgs.Type, eventArgs.Message);
				break;
		}

		if (restricted)
		{
			eacViolation = true;
			// The newline is added only when there is message text, so the localized notice never
			// starts with a blank line.
			if (!string.IsNullOrEmpty(eacWarningText))
			{
				eacWarningText += "\n";
			}
			eacWarningText += Localization.Get("eacUnableToPlayOnProtected");

			if (GameManager.Instance != null)
			{
				GUIWindowManager windowManager = LocalPlayerUI.primaryUI.windowManager;
				if (windowManager != null)
				{
					XUiC_MessageBoxWindowGroup windowGroup = ((XUiWindowGroup)windowManager.GetWindow(XUiC_MessageBoxWindowGroup.ID)).Controller as XUiC_MessageBoxWindowGroup;
					windowGroup.ShowMessage(eacWarningTitle, eacWarningText, XUiC_MessageBoxWindowGroup.MessageBoxTypes.OK, null, null, true);
				}
			}
		}
	}

	public bool IsAntiCheatEnabled()
	{
		// True only while the runtime is active, the launch reported success, and no violation has
		// been seen.
		return Runtime.IsActive() && eacClientInitOk && !eacViolation;
	}

	public bool IsAntiCheatUsedOnServer()
	{
		// A client whose last server info is null counts as not using anti-cheat; otherwise the
		// server's EACEnabled flag decides.
		return ConnectionManager.Instance.IsClient
		       && ConnectionManager.Instance.LastGameServerInfo != null
		       && ConnectionManager.Instance.LastGameServerInfo.GetValue(GameInfoBool.EACEnabled);
	}

	public void OnConnectingToServer()
	{
		if (Runtime.Initialized)
		{
			Log.Out("[EAC] Connected to game server");
			// The runtime's connection state is reset before the flag is set, so the new session
			// does not carry state from an earlier one.
			Runtime.ConnectionReset();
			connectedToServer = true;
		}
	}

	public void ConnectionReset()
	{
		if (Runtime.Initialized)
		{
			Log.Out("[EAC] Connection reset");
			Runtime.ConnectionReset();
		}
	}

	public void OnDisconnectedFromServer()
	{
		if (Runtime.Initialized)
		{
			Log.Out("[EAC] Disconnected from game server");
			Runtime.ConnectionReset();
		}
		// Cleared even if the runtime never initialized, so Update stops polling in either case.
		connectedToServer = false;
	}

	public void PushMessage(byte[] _data)
	{
		if (Runtime.Initialized)
		{
			if (debugEac)
			{
				Log.Out("[EAC] PushNetworkMessage (len={0})", _data.Length);
			}
			Runtime.PushNetworkMessage(_data, _data.Length);
		}
		else
		{
			Log.Warning("[EAC] Received EAC package but EAC was not initialized");
		}
	}

	/// <summary>
	/// Builds a new dictionary on each call, mapping the integer value of each of five report
	/// categories to its name.
	/// </summary>
	public static Dictionary<int, string> GetPlayerReportCategories()
	{
		Dictionary<int, string> result = new Dictionary<int, string>();
		result.Add((int)PlayerReportCategory.Radar, PlayerReportCategory.Radar.ToStringCached<PlayerReportCategory>());
		result.Add((int)PlayerReportCategory.Aimbot, PlayerReportCategory.Aimbot.ToStringCached<PlayerReportCategory>());
		result.Add((int)PlayerReportCategory.Speedhack, PlayerReportCategory.Speedhack.ToStringCached<PlayerReportCategory>());
		result.Add((int)PlayerReportCategory.Teleport, PlayerReportCategory.Teleport.ToStringCached<PlayerReportCategory>());
		result.Add((int)PlayerReportCategory.Other, PlayerReportCategory.Other.ToStringCached<PlayerReportCategory>());
		return result;
	}

	protected void Update()
	{
		if (connectedToServer)
		{
			Runtime.PollStatus();

			byte[] buffer;
			int length;
			// Drains every queued outgoing message within the same frame and sends each one as its
			// own package.
			while (PopMessages(out buffer, out length))
			{
				ConnectionManager.Instance.SendToServer(NetPackageManager.GetPackage<NetPackageEAC>().Setup(length, buffer), false);
			}
		}
	}

	protected bool PopMessages(out byte[] _buffer, out int _length)
	{
		bool haveData = Runtime.PopNetworkMessage(out _buffer, out _length);
		if (debugEac)
		{
			// Empty pops are logged only after 100 have accumulated or after the 10-second
			// deadline has passed. For example, with debugEacNextOutput at 0, the first empty pop
			// at Time.time 5 logs at once and sets the deadline to 15. Later empty pops stay
			// silent until the count reaches 100 or the time passes 15.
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
				// A length of -1 means nothing was popped. The logged skip count includes the
				// current empty pop.
				Log.Out("[EAC] PopNetworkMessage (result={0}, len={1}); false outputs skipped={2}", haveData, haveData ? _length : -1, debugEacFalseCount);
				debugEacFalseCount = 0;
				debugEacNextOutput = Time.time + 10f;
			}
		}
		return haveData;
	}
}
