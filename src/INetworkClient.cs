using UnityEngine.Networking;

public interface INetworkClient
{
	/// <summary>
	/// Sends on _channel; the result is the transport's error code.
	/// </summary>
	NetworkError SendData(int _channel, ArrayListMP<byte> _data);
}
