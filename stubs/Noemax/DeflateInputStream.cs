// Replacement for Noemax.GZip's DeflateInputStream: decompresses the base stream with
// System.IO.Compression.DeflateStream; Restart begins anew at the base stream's position.
using System;
using System.IO;
using System.IO.Compression;

namespace Noemax.GZip
{
	public class DeflateInputStream : Stream
	{
		private readonly Stream baseStream;

		private readonly bool leaveOpen;

		private DeflateStream inflate;

		public DeflateInputStream(Stream _baseStream, bool _leaveOpen)
		{
			baseStream = _baseStream;
			leaveOpen = _leaveOpen;
			inflate = new DeflateStream(baseStream, CompressionMode.Decompress, true);
		}

		public void Restart()
		{
			inflate.Dispose();
			inflate = new DeflateStream(baseStream, CompressionMode.Decompress, true);
		}

		public override int Read(byte[] _buffer, int _offset, int _count)
		{
			return inflate.Read(_buffer, _offset, _count);
		}

		protected override void Dispose(bool _disposing)
		{
			if (_disposing)
			{
				inflate.Dispose();
				if (!leaveOpen)
				{
					baseStream.Dispose();
				}
			}
			base.Dispose(_disposing);
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			get { throw new NotSupportedException(); }
		}

		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public override void Flush()
		{
		}

		public override void Write(byte[] _buffer, int _offset, int _count)
		{
			throw new NotSupportedException();
		}

		public override long Seek(long _offset, SeekOrigin _origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long _value)
		{
			throw new NotSupportedException();
		}
	}
}
