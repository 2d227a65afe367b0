// Carries one anti-cheat message between the client runtime and the server.
public class NetPackageEAC : NetPackage
{
	public int length;

	public byte[] data;

	public NetPackageEAC Setup(int _length, byte[] _data)
	{
		length = _length;
		data = _data;
		return this;
	}

	public override NetPackageType GetPackageId()
	{
		return NetPackageType.EAC;
	}

	public override int GetLength()
	{
		// The type byte plus the Int32 length: 100 data bytes give 105.
		return 5 + length;
	}

	public override void write(PooledBinaryWriter _bw)
	{
		base.write(_bw);
		_bw.Write(length);
		_bw.Write(data, 0, length);
	}

	public override void read(PooledBinaryReader _br)
	{
		length = _br.ReadInt32();
		data = _br.ReadBytes(length);
	}

	public override void ProcessPackage()
	{
		// A Sender means it came from a client, so the server side handles it.
		if (Sender != null)
		{
			EACServer.Instance.PushMessage(Sender, data);
		}
		else
		{
			EACClient.Instance.PushMessage(data);
		}
	}
}
