using System.IO;

public static class NetPackageManager
{
	public static T GetPackage<T>() where T : NetPackage, new()
	{
		return new T();
	}

	public static NetPackage Parse(PooledBinaryReader _reader, ClientInfo _sender)
	{
		// The first byte picks the type; the package reads its own bytes after it.
		NetPackageType packageType = (NetPackageType)_reader.ReadByte();
		NetPackage package;
		switch (packageType)
		{
			case NetPackageType.EAC:
				package = new NetPackageEAC();
				break;
			default:
				throw new InvalidDataException("Unknown package type " + (int)packageType);
		}
		package.read(_reader);
		package.Sender = _sender;
		return package;
	}
}
