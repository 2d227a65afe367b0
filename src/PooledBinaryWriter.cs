using System.IO;
using System.Text;

// A binary writer whose stream can be swapped, so one writer serves every batch.
public class PooledBinaryWriter
{
	private BinaryWriter writer;

	public Stream BaseStream
	{
		get { return writer.BaseStream; }
	}

	public void SetBaseStream(Stream _stream)
	{
		writer = new BinaryWriter(_stream, Encoding.UTF8, true);
	}

	public void Write(byte _value)
	{
		writer.Write(_value);
	}

	public void Write(int _value)
	{
		writer.Write(_value);
	}

	public void Write(byte[] _buffer, int _index, int _count)
	{
		writer.Write(_buffer, _index, _count);
	}
}
