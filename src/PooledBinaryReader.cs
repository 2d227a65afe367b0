using System.IO;
using System.Text;

// A binary reader whose stream can be swapped, so one reader serves every batch.
public class PooledBinaryReader
{
	private BinaryReader reader;

	public Stream BaseStream
	{
		get { return reader.BaseStream; }
	}

	public void SetBaseStream(Stream _stream)
	{
		reader = new BinaryReader(_stream, Encoding.UTF8, true);
	}

	public byte ReadByte()
	{
		return reader.ReadByte();
	}

	public int ReadInt32()
	{
		return reader.ReadInt32();
	}

	public byte[] ReadBytes(int _count)
	{
		return reader.ReadBytes(_count);
	}
}
