using System;
using System.IO;
using System.IO.Compression;

namespace MivoTix.Compression
{
	/// <summary>
	/// A deflate stream over another stream. A positive windowBits gives the zlib format (2-byte
	/// header, deflate data, Adler-32 trailer), as FTP's MODE Z carries; a negative one gives raw
	/// deflate, as in zip entries. Level None in raw mode keeps the bytes as they are (stored
	/// entries). Closing finishes the compressed data but leaves the underlying stream open.
	/// </summary>
	public class ZStream : Stream
	{
		private Stream _baseStream;
		private CountingStream _counter;
		private Stream _stream;
		private CompressionMode _mode;
		private bool _zlib;
		private CRC32 _crc;
		private uint _adlerA = 1;
		private uint _adlerB = 0;
		private bool _headerRead;
		private bool _closed;

		public ZStream(Stream stream, CompressionMode mode)
			: this(stream, mode, CompressionLevel.Normal)
		{
		}

		public ZStream(Stream stream, CompressionMode mode, CompressionLevel level)
			: this(stream, mode, level, CompressionStrategy.Default, 15, null)
		{
		}

		/// <summary>
		/// The strategy is accepted for the callers' sake; the framework's deflater has none.
		/// </summary>
		public ZStream(Stream stream, CompressionMode mode, CompressionLevel level, CompressionStrategy strategy, int windowBits, CRC32 crc)
		{
			_baseStream = stream;
			_mode = mode;
			_zlib = windowBits > 0;
			_headerRead = !_zlib;
			_crc = crc;
			_counter = new CountingStream(stream);

			if (!_zlib && CompressionLevel.None == level)
			{
				_stream = _counter;
			}
			else if (CompressionMode.Compress == mode)
			{
				if (_zlib)
				{
					// CMF 0x78: deflate with a 32K window; FLG makes CMF * 256 + FLG a multiple of 31.
					_counter.Write(new byte[] { 0x78, 0x9C }, 0, 2);
				}
				_stream = new DeflateStream(_counter, GetLevel(level), true);
			}
			else
			{
				_stream = new DeflateStream(_counter, System.IO.Compression.CompressionMode.Decompress, true);
			}
		}

		private static System.IO.Compression.CompressionLevel GetLevel(CompressionLevel level)
		{
			switch (level)
			{
				case CompressionLevel.None:
					return System.IO.Compression.CompressionLevel.NoCompression;
				case CompressionLevel.Normal:
				case CompressionLevel.Best:
					return System.IO.Compression.CompressionLevel.Optimal;
				default:
					return System.IO.Compression.CompressionLevel.Fastest;
			}
		}

		/// <summary>
		/// Gets the number of compressed bytes written or read so far.
		/// </summary>
		public long CompressedLength
		{
			get { return _counter.Count; }
		}

		public override bool CanRead
		{
			get { return CompressionMode.Decompress == _mode; }
		}

		public override bool CanWrite
		{
			get { return CompressionMode.Compress == _mode; }
		}

		public override bool CanSeek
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

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Flush()
		{
			_stream.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (!CanRead)
			{
				throw new NotSupportedException();
			}
			if (!_headerRead)
			{
				ReadHeader();
			}
			int read = _stream.Read(buffer, offset, count);
			Checksum(buffer, offset, read);
			return read;
		}

		private void ReadHeader()
		{
			_headerRead = true;
			_counter.ReadByte();
			_counter.ReadByte();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (!CanWrite)
			{
				throw new NotSupportedException();
			}
			Checksum(buffer, offset, count);
			_stream.Write(buffer, offset, count);
		}

		private void Checksum(byte[] buffer, int offset, int count)
		{
			if (null != _crc)
			{
				_crc.Update(buffer, offset, count);
			}
			if (_zlib)
			{
				for (int i = offset; i < offset + count; i++)
				{
					_adlerA = (_adlerA + buffer[i]) % 65521;
					_adlerB = (_adlerB + _adlerA) % 65521;
				}
			}
		}

		/// <summary>
		/// Ends the deflate data (and writes the Adler-32 trailer in zlib mode); the underlying
		/// stream stays open.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && !_closed)
			{
				_closed = true;
				if (_stream != _counter)
				{
					_stream.Dispose();
				}
				if (_zlib && CanWrite)
				{
					uint adler = (_adlerB << 16) | _adlerA;
					_counter.Write(new byte[] { (byte) (adler >> 24), (byte) (adler >> 16), (byte) (adler >> 8), (byte) adler }, 0, 4);
				}
				_baseStream.Flush();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Passes reads and writes on and counts the bytes; closing it leaves the inner stream open.
		/// </summary>
		private class CountingStream : Stream
		{
			private Stream _inner;
			internal long Count;

			internal CountingStream(Stream inner)
			{
				_inner = inner;
			}

			public override bool CanRead { get { return _inner.CanRead; } }
			public override bool CanWrite { get { return _inner.CanWrite; } }
			public override bool CanSeek { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Flush() { _inner.Flush(); }

			public override int Read(byte[] buffer, int offset, int count)
			{
				int read = _inner.Read(buffer, offset, count);
				Count += read;
				return read;
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				_inner.Write(buffer, offset, count);
				Count += count;
			}
		}
	}
}
