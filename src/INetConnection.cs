using System.Collections.Generic;

public interface INetConnection
{
	void Disconnect();

	bool IsDisconnected();

	void GetPackages(List<NetPackage> _dstBuf);

	void AppendToReaderStream(byte[] _data, int _size);

	void AddToSendQueue(NetPackage _package);

	void AddToSendQueue(List<NetPackage> _packages);

	void FlushSendQueue();

	int GetEstimatedSendStreamSize();

	/// <summary>
	/// Counters this connection keeps in NetConnectionStatistics.
	/// </summary>
	NetConnectionStatistics GetStats();
}
