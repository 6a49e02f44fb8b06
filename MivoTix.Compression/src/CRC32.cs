using System;

namespace MivoTix.Compression
{
	/// <summary>
	/// The CRC-32 of the ZIP format (polynomial 0xEDB88320), updated as data passes through a ZStream.
	/// </summary>
	public class CRC32
	{
		private static readonly uint[] _table = CreateTable();
		private uint _crc = 0xFFFFFFFF;

		private static uint[] CreateTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (0 != (c & 1)) ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		/// <summary>
		/// Gets the checksum of all bytes given so far.
		/// </summary>
		public uint Checksum
		{
			get { return _crc ^ 0xFFFFFFFF; }
		}

		public void Update(byte[] buffer, int offset, int count)
		{
			for (int i = offset; i < offset + count; i++)
				_crc = _table[(_crc ^ buffer[i]) & 0xFF] ^ (_crc >> 8);
		}
	}
}
