// Stand-in for the engine's UnityEngine.Networking.NetworkConnection: an in-process link; SendBytes
// hands each piece, in order, to the linked connection's TransportReceive.
namespace UnityEngine.Networking
{
	public class NetworkConnection
	{
		private NetworkConnection peer;

		public static void Link(NetworkConnection _a, NetworkConnection _b)
		{
			_a.peer = _b;
			_b.peer = _a;
		}

		public virtual bool SendBytes(byte[] _bytes, int _numBytes, int _channelId)
		{
			NetworkConnection target = peer;
			if (target == null)
			{
				return false;
			}
			target.TransportReceive(_bytes, _numBytes, _channelId);
			return true;
		}

		public virtual void TransportReceive(byte[] _bytes, int _numBytes, int _channelId)
		{
		}

		public virtual void Disconnect()
		{
			NetworkConnection target = peer;
			peer = null;
			if (target != null)
			{
				target.peer = null;
			}
		}
	}
}
