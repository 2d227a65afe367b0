// Stand-in for the anti-cheat SDK's server: carries messages to and from the registered clients in
// the same process, reports a client authenticated once it has answered, and asks for a kick when
// the client runtime reports a violation. No real checks are made.
using System;
using System.Collections.Generic;
using System.Text;

namespace EasyAntiCheat.Server.Hydra
{
	public enum ClientStatus
	{
		Authenticated,
		ClientViolation
	}

	public delegate void ClientStatusHandler<T>(ClientStatusUpdate<T> _update);

	public class ClientStatusUpdate<T>
	{
		public T Client;

		public ClientStatus Status;

		public bool RequiresKick;

		public string Message;

		public bool IsBanned(out DateTime? _banEnd)
		{
			_banEnd = null;
			return false;
		}
	}

	public class EasyAntiCheatServer<T> : IDisposable
	{
		// The messages of the stand-in's exchange: the first byte tells which one it is.
		internal const byte MsgChallenge = 1;

		internal const byte MsgResponse = 2;

		internal const byte MsgViolation = 3;

		private readonly ClientStatusHandler<T> handler;

		private readonly List<T> clients = new List<T>();

		private readonly Dictionary<T, Queue<byte[]>> outgoing = new Dictionary<T, Queue<byte[]>>();

		private readonly Queue<ClientStatusUpdate<T>> updates = new Queue<ClientStatusUpdate<T>>();

		public EasyAntiCheatServer(ClientStatusHandler<T> _handler, string _gameName)
		{
			handler = _handler;
			Log.Write(LogLevel.INFO, "Server started");
		}

		public void Dispose()
		{
			clients.Clear();
			outgoing.Clear();
			updates.Clear();
		}

		public void RegisterClient(T _client, string _playerGuid, string _ip, string _ownerGuid, string _playerName, PlayerRegisterFlags _flags)
		{
			clients.Add(_client);
			outgoing[_client] = new Queue<byte[]>();
			outgoing[_client].Enqueue(new byte[] { MsgChallenge });
			Log.Write(LogLevel.DEBUG, "Registered client " + _playerGuid);
		}

		public void UnregisterClient(T _client)
		{
			if (!clients.Remove(_client))
			{
				throw new InvalidOperationException("Client not registered");
			}
			outgoing.Remove(_client);
		}

		public void PushNetworkMessage(T _client, byte[] _data, int _length)
		{
			if (!clients.Contains(_client) || _length < 1)
			{
				Log.Write(LogLevel.WARNING, "Message from unknown client dropped");
				return;
			}
			ClientStatusUpdate<T> update = new ClientStatusUpdate<T>();
			update.Client = _client;
			if (_data[0] == MsgResponse)
			{
				update.Status = ClientStatus.Authenticated;
				update.Message = "Authenticated";
			}
			else if (_data[0] == MsgViolation)
			{
				update.Status = ClientStatus.ClientViolation;
				update.RequiresKick = true;
				update.Message = Encoding.UTF8.GetString(_data, 1, _length - 1);
			}
			else
			{
				return;
			}
			updates.Enqueue(update);
		}

		public bool PopNetworkMessage(out T _client, out byte[] _buffer, out int _length)
		{
			foreach (T client in clients)
			{
				if (PopNetworkMessage(client, out _buffer, out _length))
				{
					_client = client;
					return true;
				}
			}
			_client = default(T);
			_buffer = null;
			_length = 0;
			return false;
		}

		public bool PopNetworkMessage(T _client, out byte[] _buffer, out int _length)
		{
			Queue<byte[]> queue;
			if (!outgoing.TryGetValue(_client, out queue) || queue.Count == 0)
			{
				_buffer = null;
				_length = 0;
				return false;
			}
			_buffer = queue.Dequeue();
			_length = _buffer.Length;
			return true;
		}

		public void HandleClientUpdates()
		{
			while (updates.Count > 0)
			{
				handler(updates.Dequeue());
			}
		}
	}
}
