/*
 * Checks ZStream in both directions, along with CRC32 and the DOS date conversion. Compress and
 * Decompress wrap a MemoryStream and pass a window-bits value that picks the format: 15 for a zlib
 * header and Adler-32 trailer, -15 for raw deflate. They also pass an optional CRC32, which the
 * stream updates as data goes through. Disposing the ZStream finishes the compressed stream before
 * the output is read.
 */
using System;
using System.IO;
using System.Text;
using MivoTix.Compression;
using Xunit;

namespace DRADAVO.Tests.Compression
{
	public class ZStreamTests
	{
		/// <summary>
		/// 25 characters repeated 20 times give 500 highly repetitive bytes, so compression should
		/// clearly shrink them.
		/// </summary>
		static readonly byte[] Text = Encoding.ASCII.GetBytes(new StringBuilder().Insert(0, "hello hello hello MODE Z ", 20).ToString());

		static byte[] Compress(int windowBits, CompressionLevel level, CRC32 crc)
		{
			var output = new MemoryStream();
			using (var z = new ZStream(output, CompressionMode.Compress, level, CompressionStrategy.Default, windowBits, crc))
				z.Write(Text, 0, Text.Length);
			return output.ToArray();
		}

		static byte[] Decompress(byte[] data, int windowBits, CompressionLevel level, CRC32 crc)
		{
			var output = new MemoryStream();
			using (var z = new ZStream(new MemoryStream(data), CompressionMode.Decompress, level, CompressionStrategy.Default, windowBits, crc))
				z.CopyTo(output);
			return output.ToArray();
		}

		[Fact]
		public void ZlibRoundTripWithHeaderTrailerAndCrc()
		{
			var crc = new CRC32();
			byte[] packed = Compress(15, CompressionLevel.Fast, crc);
			Assert.Equal(0x78, packed[0]);
			Assert.True(packed.Length < Text.Length);
			// Adler-32 of the text, big-endian, ends the stream
			Assert.Equal(new byte[] { 0x57, 0x22, 0xA7, 0x1D }, new[] { packed[packed.Length - 4], packed[packed.Length - 3], packed[packed.Length - 2], packed[packed.Length - 1] });
			var crcBack = new CRC32();
			Assert.Equal(Text, Decompress(packed, 15, CompressionLevel.Normal, crcBack));
			// Both CRC32 objects see the same uncompressed text, one on the way in and one on the
			// way out, so their checksums must agree.
			Assert.Equal(crc.Checksum, crcBack.Checksum);
		}

		[Fact]
		public void InflatesZlibDataFromAnotherImplementation()
		{
			// python3: zlib.compress(b'hello hello hello MODE Z ' * 20, 9)
			byte[] fromPython = Convert.FromBase64String("eNrLSM3JyVfIQCJ9/V1cFaJQhEYlhpUEAFcipx0=");
			// Data from another zlib producer must inflate to the same text; null skips the CRC.
			Assert.Equal(Text, Decompress(fromPython, 15, CompressionLevel.Normal, null));
		}

		[Fact]
		public void RawDeflateAndStoredRoundTrips()
		{
			byte[] raw = Compress(-15, CompressionLevel.Best, null);
			Assert.NotEqual(0x78, raw[0]);
			Assert.Equal(Text, Decompress(raw, -15, CompressionLevel.Best, null));

			var crc = new CRC32();
			// With CompressionLevel.None and no zlib wrapper, the output is the input byte for
			// byte.
			Assert.Equal(Text, Compress(-15, CompressionLevel.None, crc));
			Assert.Equal(Text, Decompress(Text, -15, CompressionLevel.None, null));
		}

		[Fact]
		public void ClosingLeavesTheUnderlyingStreamOpenAndCountsCompressedBytes()
		{
			var output = new MemoryStream();
			var z = new ZStream(output, CompressionMode.Compress, CompressionLevel.Normal, CompressionStrategy.Filtered, -15, null);
			z.Write(Text, 0, Text.Length);
			z.Close();
			Assert.Equal(output.Length, z.CompressedLength);
			// Writing after Close would throw if the ZStream had closed the MemoryStream; this
			// checks that it did not.
			output.WriteByte(1);
		}

		[Fact]
		public void Crc32OfTheCheckString()
		{
			var crc = new CRC32();
			byte[] check = Encoding.ASCII.GetBytes("123456789");
			crc.Update(check, 0, check.Length);
			// The standard CRC-32 check value over "123456789".
			Assert.Equal(0xCBF43926u, crc.Checksum);
		}

		[Fact]
		public void DosDateTimeRoundTripsToTwoSeconds()
		{
			var time = new DateTime(2024, 2, 29, 23, 59, 59);
			var dos = new DosDateTime(time);
			// DOS time keeps seconds in two-second steps, so 59 comes back as 58.
			Assert.Equal(new DateTime(2024, 2, 29, 23, 59, 58), DosDateTime.ToDateTime(dos.Date, dos.Time));
		}
	}
}
