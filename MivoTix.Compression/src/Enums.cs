using System;

namespace MivoTix.Compression
{
	/// <summary>
	/// How hard the deflate compressor works; None stores the bytes as they are.
	/// </summary>
	public enum CompressionLevel
	{
		None,
		Lowest,
		Low,
		Fast,
		Normal,
		Best
	}

	public enum CompressionMode
	{
		Compress,
		Decompress
	}

	public enum CompressionStrategy
	{
		Default,
		Filtered
	}

	/// <summary>
	/// The method numbers of the ZIP format.
	/// </summary>
	public enum ZipCompressionMethod : ushort
	{
		Store = 0,
		Shrunk = 1,
		ReduceFactor1 = 2,
		ReduceFactor2 = 3,
		ReduceFactor3 = 4,
		ReduceFactor4 = 5,
		Imploded = 6,
		Deflated = 8,
		Deflated64 = 9,
		PKImploding = 10,
		BZip2 = 12
	}

	public enum ZipFileEncryption
	{
		None,
		Normal,
		Strong
	}

	/// <summary>
	/// What a ZipArchive does after a failed entry: stop the operation, or skip the entry and go on.
	/// </summary>
	public enum ZipRecoveryAction
	{
		Abort,
		Skip
	}
}
