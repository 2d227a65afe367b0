using UnityEngine.Networking;

public interface INetworkServer
{
	/// <summary>
	/// Sends to one client on _channel; returns the transport's error code.
	/// </summary>
	NetworkError SendData(ClientInfo _cInfo, int _channel, ArrayListMP<byte> _data);
}
