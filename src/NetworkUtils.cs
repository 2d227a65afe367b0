using System.IO;
using UnityEngine;

// Little-endian numbers read from and written to a raw stream (the batch headers).
public static class NetworkUtils
{
	public static byte ReadByte(Stream _stream)
	{
		// At end of stream ReadByte returns -1, which casts to 255.
		return (byte)_stream.ReadByte();
	}

	public static ushort ReadUInt16(Stream _stream)
	{
		// Low byte first: bytes 0x34, 0x12 give 0x1234.
		return (ushort)(_stream.ReadByte() | (_stream.ReadByte() << 8));
	}

	public static int ReadInt32(Stream _stream)
	{
		// Past the end every -1 ORs in, so the result is -1.
		return _stream.ReadByte() | (_stream.ReadByte() << 8) | (_stream.ReadByte() << 16) | (_stream.ReadByte() << 24);
	}

	public static void Write(Stream _stream, byte _value)
	{
		_stream.WriteByte(_value);
	}

	public static void Write(Stream _stream, ushort _value)
	{
		_stream.WriteByte((byte)_value);
		_stream.WriteByte((byte)(_value >> 8));
	}

	public static void Write(Stream _stream, int _value)
	{
		_stream.WriteByte((byte)_value);
		_stream.WriteByte((byte)(_value >> 8));
		_stream.WriteByte((byte)(_value >> 16));
		_stream.WriteByte((byte)(_value >> 24));
	}

	public static void Write(BinaryWriter _bw, Vector3 _v)
	{
		_bw.Write(_v.x);
		_bw.Write(_v.y);
		_bw.Write(_v.z);
	}

	public static Vector3 ReadVector3(BinaryReader _br)
	{
		return new Vector3(_br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle());
	}
}
