using System;
using UnityEngine.Networking;

// The game's side of one engine network link: sends the connections' pieces over it and hands
// what arrives on each channel to that channel's connection.
public class NetworkLink : NetworkConnection, INetworkClient, INetworkServer
{
	public INetConnection[] netConnections;

	public NetworkError SendData(int _channel, ArrayListMP<byte> _data)
	{
		if (!SendBytes(_data.Items, _data.Count, _channel))
		{
			return NetworkError.WrongConnection;
		}
		MemoryPools.poolByte.Free(_data.Items);
		return NetworkError.Ok;
	}

	public NetworkError SendData(ClientInfo _cInfo, int _channel, ArrayListMP<byte> _data)
	{
		return SendData(_channel, _data);
	}

	public override void TransportReceive(byte[] _bytes, int _numBytes, int _channelId)
	{
		byte[] data = MemoryPools.poolByte.Alloc(_numBytes);
		Array.Copy(_bytes, data, _numBytes);
		netConnections[_channelId].AppendToReaderStream(data, _numBytes);
	}
}
