using System;
using System.IO;

namespace MivoTix.Compression
{
	///<summary>
	///Represents a compressed (or not) file or folder contained in an archive.
	///</summary>
	public class ZipEntry 
	{
		#region Private Variables
		private string						_fileName;			// file name, required
		private System.IO.FileAttributes	_fileAttributes;	// file attributes
		private string						_fullPath;			// full path
		private string						_comment;			// extra file comment
		private short						_flags;				// general flag
		private uint						_crc32;				// CRC32 file CRC.  Used with data validation
		private int							_diskNumber;		// spanning disk number
		private short						_versionNeeded;		// required version to extract
		private long						_uncompressedSize;	// Uncompressed file size
		private long						_compressedSize;	// Compressed file size
		private long						_offsetLocalHeader;	// Offset of local header from the archive
		private DateTime					_lastModifiedDateTime; // Last modified date and time
		private CompressionLevel			_compressionLevel;  // Compression level
		private ZipCompressionMethod		_compressionMethod;	// Compression compressionMethod used
		private ZipFileEncryption			_fileEncryption;	// Type of encryption
		private byte[]						_extraField;		// extra field (platform specific)
		private ZipArchive					_archive;			// reference to archive
		private LocalFileHeader				_localFileHeader;	// Storing this for data descriptor use
		private DataDescriptor				_dataDescriptor;	// Data descriptor
		
		#endregion

		#region Constructors

		internal ZipEntry(ZipArchive archive, LocalFileHeader localHeader)
		{
			_archive = archive;
			_localFileHeader = localHeader;

			Initialize (localHeader);
		}

		internal ZipEntry(ZipArchive archive, CentralFileHeader centralHeader)
		{
			_archive = archive;

			Initialize (centralHeader);
			// A central header carries no local header, so one is rebuilt from the fields just
			// read for later size calculations.
			_localFileHeader = GetLocalFileHeader();
		}

		internal ZipEntry(ZipArchive archive, string file, CompressionLevel level)
		{
			_compressionLevel = level;
			_archive = archive;
			
			Initialize (file);

			// Entries made for an existing archive take a trailing data descriptor when its stream
			// cannot seek, because the local header cannot be rewritten afterwards with the real
			// sizes and CRC.
			Stream archiveStream = _archive.GetArchiveStream();
			if (null != archiveStream)
			{
				HasDataDescriptor = !archiveStream.CanSeek;
			}
		}

		/// <summary>
		/// Constructs a ZipEntry from a stream
		/// The stream must be pointing to valid Local File Header record.
		/// Reads the header from the stream and constructs an object
		/// </summary>
		public ZipEntry(Stream stream)
		{
			_archive = null;

			if (null == stream)
			{
				throw new ArgumentNullException ("stream");
			}

			// Record the current position since we need it for seeking
			long offset = stream.Position;

			// Read the Local Header from stream
			LocalFileHeader localFileHeader = new LocalFileHeader();
			localFileHeader.Read (stream);
			_offsetLocalHeader = offset;

			// Populate class fileds
			_localFileHeader = localFileHeader;
			Initialize (localFileHeader);

			// Taking care of the optional Data Descriptor. It follows the data, whose length the
			// local header leaves out: it is the first place after the data's start that holds the
			// data's CRC, its distance from the start and the data's size.
			if (0 != (_flags & (1<<3)))
			{
				long start = stream.Position;
				long size = 0;
				CRC32 crc32 = new CRC32();
				byte[] buffer = new byte[8192];
				if (ZipCompressionMethod.Deflated == _compressionMethod)
				{
					ZStream zStream = new ZStream (stream, MivoTix.Compression.CompressionMode.Decompress,
						CompressionLevel.Normal, MivoTix.Compression.CompressionStrategy.Default, -15, crc32);
					for (int read; 0 < (read = zStream.Read (buffer, 0, buffer.Length)); )
						size += read;
				}

				DataDescriptor dataDescriptor = new DataDescriptor();
				for (long position = start; ; position++)
				{
					stream.Position = position;
					dataDescriptor.Read (stream);
					// Stored data is its own size, and its CRC grows a byte at a time here
					long dataSize = (ZipCompressionMethod.Deflated == _compressionMethod) ? size : position - start;
					if (position - start == dataDescriptor.CompressedSize && dataSize == dataDescriptor.UncompressedSize && crc32.Checksum == dataDescriptor.CRC32)
						break;
					if (ZipCompressionMethod.Deflated != _compressionMethod)
					{
						stream.Position = position;
						crc32.Update (buffer, 0, stream.Read (buffer, 0, 1));
					}
				}
				_crc32 = dataDescriptor.CRC32;
				_compressedSize = dataDescriptor.CompressedSize;
				_uncompressedSize = dataDescriptor.UncompressedSize;
			}
		}

		/// <summary>
		/// Creates a ZipEntry from a file with various compression options.
		/// </summary>
		public ZipEntry(string file, CompressionLevel level, string comment, byte[] extraField)
		{
			_comment = comment;
			_compressionLevel = level;
			_extraField = extraField;
			_archive = null;

			Initialize(file);
		}

		/// <summary>
		/// Creates a ZipEntry from a file and compression level.
		/// </summary>
		public ZipEntry(string file, CompressionLevel level, string comment)
		{
			_comment = comment;
			_compressionLevel = level;
			_archive = null;
			
			Initialize(file);
		}

		/// <summary>
		/// Creates a ZipEntry from a file and compression level.
		/// </summary>
		public ZipEntry(string file, CompressionLevel level)
		{
			_compressionLevel = level;
			_archive = null;

			Initialize(file);
		}

		/// <summary>
		/// Creates a ZipEntry from a file and compression level.
		/// </summary>
		public ZipEntry(string file)
		{
			_compressionLevel = CompressionLevel.Normal;
			_archive = null;

			Initialize(file);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the file name.
		/// </summary>
		public string FileName
		{
			get { return _fileName; }
		}
	
		public byte[] ExtraField
		{
			get { return _extraField; }
		}

		/// <summary>
		/// Gets or sets the zip file comment.
		/// </summary>
		public string Comment
		{
			get 
			{ 
				return _comment; 
			}
			set
			{
				_comment = value;
				if (null != _archive)
				{
					_archive.Update();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the ZipEntry has a trailing
		/// data descriptor. This property is automatically set on archive read operation
		/// and depends on the underlying stream. For instance, the stream does not 
		/// support seeking like a network stream, the property will return true.
		/// This property should be set prior to any write operation if there is a
		/// reason to force trailing data descriptors. It is recommended that the ZipEntry
		/// instance to be fresh from the Zipfile.Add method.  The respective AddXXX() methods
		/// will obtained the optimum value of the property depending on the underlying stream;
		/// hence the default value after calling these methods should be false if the archiver
		/// will have back seek capability.
		/// </summary>
		/// <returns>True if the ZipEntry has data descriptor.  Otherwise, false.</returns>
		public bool HasDataDescriptor 
		{
			get { return (0 != (_flags & (1<<3))); }
			set 
			{ 
				if (value)
				{
					_flags = (short) (_flags | (1<<3));
				}
				else
				{
					// The cast back to short is needed because the bitwise operators yield int.
					_flags = (short) (_flags & ~(1<<3));
				}
			}
		}

		/// <summary>
		/// Gets the archive hosting this entry.
		/// </summary>
		public ZipArchive Archive
		{
			get { return _archive; }
		}

		/// <summary>
		/// Gets a <see cref="System.IO.FileAttributes"/> value for this ZipEntry.
		/// </summary>
		public System.IO.FileAttributes Attributes
		{
			get { return _fileAttributes; }
		}

		/// <summary>
		/// Gets CRC value of this ZipEntry.
		/// </summary>
		public uint CRC32
		{
			get { return _crc32; }
		}

		/// <summary>
		/// Gets the compressed size of this ZipEntry contained within the ZipArchive.
		/// </summary>
		public long CompressedSize
		{
			get { return _compressedSize; }
		}

		/// <summary>
		/// Gets the original uncompressed size of this zip entry.
		/// </summary>
		public long UncompressedSize
		{
			get { return _uncompressedSize; }
		}

		/// <summary>
		/// Gets the flags for this ZipEntry.  The property typically contains
		/// bits math information of a ZipEntry.
		/// </summary>
		public int Flags
		{
			get { return _flags; }
		}

		/// <summary>
		/// Gets the Disktion number in which the ZipEntry given reside.
		/// </summary>
		public int DiskNumber
		{
			get { return _diskNumber; }
		}

		/// <summary>
		/// Gets a value indicating whether current ZipEntry is a directory.
		/// </summary>
		public bool IsDirectory
		{
			get 
			{ 
				// Either separator marks a directory, since names read from headers keep whatever
				// separator they were stored with.
				return _fullPath.EndsWith (Path.AltDirectorySeparatorChar.ToString()) ||
					   _fullPath.EndsWith (Path.DirectorySeparatorChar.ToString()); 
			}
		}

		///<summary>
		///Gets the offset in the archive where this ZipEntry is part of.
		///</summary>
		public long ArchiveFileOffset
		{
			get { return _offsetLocalHeader; }
		}

		/// <summary>
		/// Gets the number of bytes horizontally this ZipEntry occupies in the actual
		/// archive.  Archive byte size can be different from the original FileSize.
		/// </summary>
		public long ArchiveFileSize
		{
			get 
			{
				// Check if the LocalFileHeader is using data descriptor
				int dataDescriptorSize = 0;

				if (0 != (_flags & (1<<3)))
				{
					dataDescriptorSize = DataDescriptor.DataDescriptorSize;
				}
				// Example: a 46 byte local header, a 16 byte data descriptor and 1000 compressed
				// bytes give 1062 bytes in the archive. This requires a local header to be
				// present.
				long localHeaderSize = _localFileHeader.LocalHeaderSize;
				long contentSize = _compressedSize;
				return localHeaderSize + dataDescriptorSize + contentSize;
			}
		}

		/// <summary>
		/// Gets the compression level applied to current ZipEntry.
		/// </summary>
		public CompressionLevel CompressionLevel
		{
			get { return _compressionLevel; }
		}

		/// <summary>
		/// Gets the compression method used for this ZipEntry.
		/// </summary>
		public ZipCompressionMethod CompressionMethod
		{
			get { return _compressionMethod; }
		}

		public ZipFileEncryption Encryption
		{
			get { return _fileEncryption; }
		}

		/// <summary>
		/// Last modified time of this ZipEntry.
		/// </summary>
		public DateTime LastModifiedDateTime
		{
			get { return _lastModifiedDateTime; }
		}

		/// <summary>
		/// Gets the percentage of which the compression of this ZipEntry has been 
		/// completed.
		/// </summary>
		public float CompressRatio
		{
			get 
			{
				if (_uncompressedSize > 0)
				{
					// Example: 1000 bytes compressed to 250 gives (1000 - 250) * 100 / 1000 = 75
					// percent saved. Zero or negative sizes return 0 so there is no division by
					// zero.
					return (float) ((float) (_uncompressedSize - _compressedSize) *100.0 / (float) _uncompressedSize);
				}

				return .0f;
			}
		}
		#endregion
		#region Internal properties

		//Gets the full path of ZipEntry in the underlying file system including the ZipEntry directory
		//if the ZipEntry is nested in the directory.
		internal string FullPath
		{
			get { return _fullPath; }
		}

		#endregion

		#region Internal methods

		// Stream helper methods
		internal static LocalFileHeader ReadLocalFileHeader (Stream stream)
		{
			LocalFileHeader localFileHeader = new LocalFileHeader();
			localFileHeader.Read (stream);
			return localFileHeader;
		}

		internal static DataDescriptor ReadDataDescriptor (Stream stream)
		{
			DataDescriptor dataDescriptor = new DataDescriptor();
			dataDescriptor.Read (stream);
			return dataDescriptor;
		}
		
		internal void SetFileName(string fileName)
		{
			_fileName = fileName;
		}

		internal void SetArchive (ZipArchive value)
		{
			_archive = value;
		}

		internal void SetArchiveFileOffset (long value)
		{
			_offsetLocalHeader = value;
		}
		

		/// <summary>
		/// Builds a local header from the current fields; the CRC and sizes stay 0 when a data
		/// descriptor will carry them after the data.
		/// </summary>
		internal LocalFileHeader GetLocalFileHeader()
		{
			LocalFileHeader localFileHeader = new LocalFileHeader();
			localFileHeader.VersionNeeded = (ushort) _versionNeeded;
			localFileHeader.Flags = (ushort) _flags;
			localFileHeader.CompressionMethod = (ushort) _compressionMethod;

			// Set the date and time in the Local File Header structure
			DosDateTime dateTime = new DosDateTime (_lastModifiedDateTime);
			localFileHeader.LastModFileTime = dateTime.Time;
			localFileHeader.LastModFileDate = dateTime.Date;
			
			// Set file information
			localFileHeader.CRC32 = 0;
			localFileHeader.CompressedSize = 0;
			localFileHeader.UncompressedSize = 0;

			// data desriptor == false
			if (0 == (_flags & (1<<3)))
			{
				localFileHeader.CRC32 = _crc32;
				// The sizes are cast to uint, so sizes above uint.MaxValue are truncated in the
				// header.
				localFileHeader.CompressedSize = (uint) _compressedSize;
				localFileHeader.UncompressedSize = (uint) _uncompressedSize;
			}

			// Initialize major information
			localFileHeader.FileName = _fileName;
			localFileHeader.ExtraField = _extraField;

			return localFileHeader;
		}

		internal void WriteLocalFileHeader (Stream stream)
		{
			LocalFileHeader localHeader = GetLocalFileHeader();
			_localFileHeader = localHeader;
			localHeader.Write (stream);
		}

		internal DataDescriptor GetDataDescriptor()
		{
			DataDescriptor dataDescriptor = new DataDescriptor();
			// The same uint truncation applies to sizes in the data descriptor.
			dataDescriptor.CompressedSize = (uint) _compressedSize;
			dataDescriptor.UncompressedSize = (uint) _uncompressedSize;
			dataDescriptor.CRC32 = _crc32;
			return dataDescriptor;
		}

		internal void WriteDataDescriptor (Stream stream)
		{
			DataDescriptor dataDescriptor = GetDataDescriptor();
			_dataDescriptor = dataDescriptor;
			dataDescriptor.Write (stream);
		}

		/// <summary>
		/// Reads this ZipEntry and writes the data stream into the supplied stream.
		/// </summary>
		/// <param name="stream"></param>
		internal void WriteTo(Stream stream)
		{
			// Get the current location in case we need to fill in the real
			// CRC info
			long currentPosition = 0;
			if (stream.CanSeek)
			{
				currentPosition = stream.Position;
			}

			// Write Local Header
			LocalFileHeader localHeader = GetLocalFileHeader();
			_localFileHeader = localHeader;
			localHeader.Write (stream);

			// Writing the actual data
			if (!IsDirectory && (0 < _uncompressedSize))
			{
				FileStream fileStream = null;

				try
				{
					fileStream = new FileStream (_fullPath, FileMode.Open, FileAccess.Read);
	
					CRC32 crc32 = new CRC32();
					long count = _uncompressedSize;

					// Writing Data
					ZStream zStream = new ZStream 
						(stream, MivoTix.Compression.CompressionMode.Compress, 
						_compressionLevel, MivoTix.Compression.CompressionStrategy.Filtered, 
						-15, crc32);

					StreamUtilities.StreamCopy (fileStream, zStream, count);
					// The compressor is closed before CompressedLength is read, so any buffered
					// output is flushed and counted.
					zStream.Close();

					// Record the compressed size and the checksum
					_compressedSize = zStream.CompressedLength;
					_crc32 = crc32.Checksum;
				}
				finally
				{
					if (null != fileStream)
					{
						fileStream.Close();
					}
				}
			}

			// Writing the optional data descriptor

			if (0 != (Flags & (1<<3)))
			{
				DataDescriptor dataDescriptor = GetDataDescriptor();
				_dataDescriptor = dataDescriptor;
				dataDescriptor.Write (stream);
			}
			// No data descriptor, go back and overwrite the LocalHeader
			else if (stream.CanSeek)
			{
				// Ready to write out Data, we have all the information now
				long endPosition = stream.Position;
				stream.Seek (currentPosition, SeekOrigin.Begin);
				localHeader = GetLocalFileHeader();
				_localFileHeader = localHeader;
				localHeader.Write (stream);
				// Back to the end of the data, where the next entry or the central directory goes
				stream.Seek (endPosition, SeekOrigin.Begin);
			}
			else
			{
				throw new ZipException (RS.GetResourceString ("Zip NoSeek"));
			}
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Initializes a ZipEntry from a file.
		/// </summary>
		/// <param name="file">The file.</param>
		private void Initialize(string file)
		{
			// Get informaton of first headings
			FileSystemInfo file_info;

			// Check if file of directory exists
			if (File.Exists (file))
			{
				file_info = new FileInfo (file);
			}
			else if (Directory.Exists (file))
			{
				file_info = new DirectoryInfo (file);
			}
			else
			{
				throw new ZipException (RS.GetResourceString ("Zip NoFile"), this);
			}

			_fullPath = file_info.FullName;
			_fileName = string.Empty;
			_flags = 0;
			// 20 is the version needed to extract, written into the header.
			_versionNeeded = 20;
			_lastModifiedDateTime = file_info.LastWriteTime;
			_fileAttributes = file_info.Attributes;
			_compressedSize = 0;
			_crc32 = 0;
			_compressionMethod = ZipCompressionMethod.Store;

			// Check to see if it's a directory entry
			if (0 != (file_info.Attributes & System.IO.FileAttributes.Directory))
			{
				// Check if the directory ends with a directory separator.
				// If not, append it to the file name;
				if (!_fullPath.EndsWith (System.IO.Path.DirectorySeparatorChar.ToString()))
				{
					// Directory paths end in a separator so IsDirectory recognises them.
					_fullPath = _fullPath + System.IO.Path.DirectorySeparatorChar.ToString();
				}

				_uncompressedSize = 0;
			}
			// Otherwise the file
			else
			{
				_uncompressedSize = ((FileInfo) file_info).Length;

				if (0 == _uncompressedSize)
				{
					// Empty files are always stored, whatever level was asked for.
					_compressionLevel = CompressionLevel.None;
				}

				// Setting the compression flag
				switch (_compressionLevel)
				{
					case CompressionLevel.None:
						// No compression
						break;

					case CompressionLevel.Normal:
						_compressionMethod = ZipCompressionMethod.Deflated;
						break;

					case CompressionLevel.Best:
						_compressionMethod = ZipCompressionMethod.Deflated;
						// Bits 1 and 2 of the flag record the deflate level: Best sets bit 1, Low
						// sets bit 2, Lowest sets both, and Normal sets neither.
						// GetCompressionLevel reads them back the same way.
						_flags |= (1 << 1);
						break;

					case CompressionLevel.Low:
						_compressionMethod = ZipCompressionMethod.Deflated;
						_flags |= (1<<2);
						break;

					case CompressionLevel.Lowest:
						_compressionMethod = ZipCompressionMethod.Deflated;
						_flags |= (1 << 1) | (1 << 2);
						break;

					default:
						_compressionMethod = ZipCompressionMethod.Deflated;
						break;
				}
			}
		}

		private void Initialize (CentralFileHeader fh)
		{
			// Assigning Major Components in the Central Header
			string fileName = fh.FileName;
			_fileName = fileName;
			_fullPath = fileName;
			_comment = fh.FileComment;
			_flags = (short) (fh.Flags);
			_versionNeeded = (short) fh.VersionNeeded;
			_crc32 = fh.CRC32;
			_uncompressedSize = fh.UncompressedSize;
			_compressedSize = fh.CompressedSize;
			_diskNumber = fh.DiskNumberStart;
			_offsetLocalHeader = fh.OffsetLocalHeader;	

			// Throw if encounter Disk Span.  This is not allowed.
			if (0 < _diskNumber)
			{
				throw new ZipException (RS.GetResourceString ("Zip NoSpan"), this);
			}

			// Internal properties
			_lastModifiedDateTime = DosDateTime.ToDateTime (fh.LastModFileDate, fh.LastModFileTime);

			ushort flags = fh.Flags;

			// Analyze the flags contained in the Central File Header
			if (0 != (flags & 0x1))
			{
				_fileEncryption = (0 == (flags & 0x40)) ? ZipFileEncryption.Normal : ZipFileEncryption.Strong;
			}
			else
			{
				_fileEncryption = ZipFileEncryption.None;
			}

			ZipCompressionMethod method = GetCompressionMethod (fh.CompressionMethod);
			_compressionMethod = method;
			switch (method)
			{
				case ZipCompressionMethod.Store:
					_compressionLevel = CompressionLevel.None;
					break;

				case ZipCompressionMethod.Deflated:
					_compressionLevel = GetCompressionLevel (fh.Flags);
					break;

				default:
					_compressionLevel = CompressionLevel.None;
					break;
			}
		}

		private void Initialize (LocalFileHeader fh)
		{
			// Assigning Major Components in the Local Header
			_fileName = fh.FileName;
			_extraField = fh.ExtraField;
			_fullPath = _fileName;
			_versionNeeded = (short) fh.VersionNeeded;
			_flags = (short) fh.Flags;
			_crc32 = fh.CRC32;
			_uncompressedSize = fh.UncompressedSize;
			_compressedSize = fh.CompressedSize;
			_diskNumber = 0;

			// Internal properties
			_lastModifiedDateTime = DosDateTime.ToDateTime (fh.LastModFileDate, fh.LastModFileTime);

			// Analyze the flags contained in the Local File Header
			ushort flags = fh.Flags;
			if (0 != (flags & 0x1))
			{
				_fileEncryption = (0 == (flags & 0x40)) ? ZipFileEncryption.Normal : ZipFileEncryption.Strong;
			}
			else
			{
				_fileEncryption = ZipFileEncryption.None;
			}

			// Encrypted files are not supported
			if (ZipFileEncryption.None != _fileEncryption)
			{
				throw new ZipException (RS.GetResourceString ("Zip NoEncryption"));
			}

			ZipCompressionMethod method = GetCompressionMethod (fh.CompressionMethod);
			_compressionMethod = method;

			if (ZipCompressionMethod.Store == method)
			{
				_compressionLevel = CompressionLevel.None;
			}
			else
			{
				CompressionLevel level = CompressionLevel.None;
				// Example: flags 0x0004 give (4 >> 1) & 3 = 2, which is Low.
				switch ((flags >> 1) & 0x3)
				{
					case 0:
						level = CompressionLevel.Normal;
						break;
					case 1:
						level = CompressionLevel.Best;
						break;
					case 2:
						level = CompressionLevel.Low;
						break;
					case 3:
						level = CompressionLevel.Lowest;
						break;
				}
				_compressionLevel = level;
			}
		}

		private static CompressionLevel GetCompressionLevel (ushort flags)
		{
			CompressionLevel level = CompressionLevel.None;
			switch ((flags >> 1) & 0x3)
			{
				case 0:
					level = CompressionLevel.Normal;
					break;
				case 1:
					level = CompressionLevel.Best;
					break;
				case 2:
					level = CompressionLevel.Low;
					break;
				case 3:
					level = CompressionLevel.Lowest;
					break;
			}
			return level;
		}

		/// <summary>
		/// Only the listed method codes are accepted; any other code raises ZipException.
		/// </summary>
		private ZipCompressionMethod GetCompressionMethod (ushort method)
		{
			switch (method)
			{
				case (ushort) ZipCompressionMethod.Store:
					return ZipCompressionMethod.Store;

				case (ushort) ZipCompressionMethod.Shrunk:
					return ZipCompressionMethod.Shrunk;

				case (ushort) ZipCompressionMethod.ReduceFactor1:
					return ZipCompressionMethod.ReduceFactor1;

				case (ushort) ZipCompressionMethod.ReduceFactor2:
					return ZipCompressionMethod.ReduceFactor2;

				case (ushort) ZipCompressionMethod.ReduceFactor3:
					return ZipCompressionMethod.ReduceFactor3;

				case (ushort) ZipCompressionMethod.ReduceFactor4:
					return ZipCompressionMethod.ReduceFactor4;

				case (ushort) ZipCompressionMethod.Imploded:
					return ZipCompressionMethod.Imploded;

				case (ushort) ZipCompressionMethod.Deflated:
					return ZipCompressionMethod.Deflated;

				case (ushort) ZipCompressionMethod.Deflated64:
					return ZipCompressionMethod.Deflated64;

				case (ushort) ZipCompressionMethod.PKImploding:
					return ZipCompressionMethod.PKImploding;

				case (ushort) ZipCompressionMethod.BZip2:
					return ZipCompressionMethod.BZip2;
			}

			throw new ZipException (RS.GetResourceString ("Zip NoMethod"), this);
		}

		private static ZipFileEncryption GetFileEncryption (ushort flags)
		{
			if (0 != (flags & 0x1))
			{
				return (0 == (flags & 0x40)) ? ZipFileEncryption.Normal : ZipFileEncryption.Strong;
			}
			else
			{
				return ZipFileEncryption.None;
			}
		}

		#endregion
	}
}
