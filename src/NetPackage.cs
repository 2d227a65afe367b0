// A message between server and client: written after its type byte, read back by NetPackageManager.
public abstract class NetPackage
{
	// The client it came from, on the server; null on the client.
	public ClientInfo Sender;

	public abstract NetPackageType GetPackageId();

	public abstract int GetLength();

	public virtual void write(PooledBinaryWriter _bw)
	{
		_bw.Write((byte)GetPackageId());
	}

	public abstract void read(PooledBinaryReader _br);

	public abstract void ProcessPackage();

	// Packages are not pooled here, so nothing waits for them to leave the send queues.
	public void RegisterSendQueue()
	{
	}

	public void SendQueueHandled()
	{
	}
}
