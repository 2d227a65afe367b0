// Stand-in for the anti-cheat SDK's client runtime: answers the server's messages in the same
// process and, when the host marks it violating, reports the violation to the game and the server.
using System;
using System.Collections.Generic;
using System.Text;

namespace EasyAntiCheat.Client
{
	public enum LoadResult
	{
		Success
	}

	public enum StateChangeType
	{
		Success,
		Integrity
	}

	public class LoadProgressEventArgs : EventArgs
	{
	}

	public class LoadCompletedEventArgs : EventArgs
	{
		public LoadResult Status;

		public string Message;
	}

	public class StateChangedEventArgs : EventArgs
	{
		public StateChangeType Type;

		public string Message;
	}
}

namespace EasyAntiCheat.Client.Hydra
{
	public static class Runtime
	{
		private static EventHandler<StateChangedEventArgs> onStateChange;

		private static readonly Queue<byte[]> outgoing = new Queue<byte[]>();

		private static readonly Queue<StateChangedEventArgs> stateChanges = new Queue<StateChangedEventArgs>();

		public static bool Initialized { get; private set; }

		public static bool IsActive()
		{
			return true;
		}

		public static void Initialize(EventHandler<StateChangedEventArgs> _onStateChange, EventHandler<LoadCompletedEventArgs> _onLaunchCompleted, EventHandler<LoadProgressEventArgs> _onLaunchProgress)
		{
			onStateChange = _onStateChange;
			Initialized = true;
			LoadCompletedEventArgs completed = new LoadCompletedEventArgs();
			completed.Status = LoadResult.Success;
			completed.Message = "stand-in runtime loaded";
			_onLaunchCompleted(null, completed);
		}

		public static void Release()
		{
			Initialized = false;
			onStateChange = null;
			outgoing.Clear();
			stateChanges.Clear();
		}

		public static void ConnectionReset()
		{
			outgoing.Clear();
		}

		public static void PushNetworkMessage(byte[] _data, int _length)
		{
			if (_length > 0 && _data[0] == 1)
			{
				outgoing.Enqueue(new byte[] { 2 });
			}
		}

		public static bool PopNetworkMessage(out byte[] _buffer, out int _length)
		{
			if (outgoing.Count == 0)
			{
				_buffer = null;
				_length = 0;
				return false;
			}
			_buffer = outgoing.Dequeue();
			_length = _buffer.Length;
			return true;
		}

		public static void PollStatus()
		{
			while (stateChanges.Count > 0)
			{
				StateChangedEventArgs args = stateChanges.Dequeue();
				if (onStateChange != null)
				{
					onStateChange(null, args);
				}
			}
		}

		// The stand-in's hook for the host: the next PollStatus reports an integrity violation and
		// the server is told of it.
		public static void MarkViolating(string _message)
		{
			StateChangedEventArgs args = new StateChangedEventArgs();
			args.Type = StateChangeType.Integrity;
			args.Message = _message;
			stateChanges.Enqueue(args);
			byte[] text = Encoding.UTF8.GetBytes(_message);
			byte[] msg = new byte[text.Length + 1];
			msg[0] = 3;
			Array.Copy(text, 0, msg, 1, text.Length);
			outgoing.Enqueue(msg);
		}
	}
}
