// Replacement for Noemax.GZip's DeflateOutputStream: compresses what is written into the base
// stream with System.IO.Compression.DeflateStream; Restart finishes the data so far and begins anew.
using System;
using System.IO;
using System.IO.Compression;

namespace Noemax.GZip
{
	public class DeflateOutputStream : Stream
	{
		private readonly Stream baseStream;

		private readonly CompressionLevel level;

		private readonly bool leaveOpen;

		private DeflateStream deflate;

		public DeflateOutputStream(Stream _baseStream, int _level, bool _leaveOpen)
		{
			baseStream = _baseStream;
			level = _level <= 0 ? CompressionLevel.NoCompression : _level < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
			leaveOpen = _leaveOpen;
			deflate = new DeflateStream(baseStream, level, true);
		}

		public void Restart()
		{
			deflate.Dispose();
			deflate = new DeflateStream(baseStream, level, true);
		}

		public override void Write(byte[] _buffer, int _offset, int _count)
		{
			deflate.Write(_buffer, _offset, _count);
		}

		public override void Flush()
		{
			deflate.Flush();
		}

		protected override void Dispose(bool _disposing)
		{
			if (_disposing)
			{
				deflate.Dispose();
				if (!leaveOpen)
				{
					baseStream.Dispose();
				}
			}
			base.Dispose(_disposing);
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return true; }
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

		public override int Read(byte[] _buffer, int _offset, int _count)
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
