using System.Collections.Generic;

public interface INetConnection
{
	void Disconnect();

	void GetPackages(List<NetPackage> _dstBuf);

	void AppendToReaderStream(byte[] _data, int _size);

	void AddToSendQueue(NetPackage _package);

	void FlushSendQueue();

	NetConnectionStatistics GetStats();
}
