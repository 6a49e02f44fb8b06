using System;
using System.Collections;
using System.IO;

namespace MivoTix.Compression
{
	public delegate void ZipProgressEventHandler(object sender, ZipProgressEventArgs e);
	public delegate void ZipFilterEventHandler(object sender, ZipFilterEventArgs e);
	public delegate void ZipFailEventHandler(object sender, ZipFailEventArgs e);

	/// <summary>
	/// A zip archive over a file or a stream. Entries are added, removed, extracted and tested
	/// through its Entries collection; the central directory is rewritten after each change.
	/// </summary>
	public class ZipArchive : IDisposable
	{
		#region Private Variables
		private Stream				_stream;		// the archive
		private bool				_ownsStream;	// opened here from a path, closed here
		private ZipEntryCollection	_entries;		// entries in central directory order
		private long				_dataEnd;		// where the entry data ends and the central directory starts
		private bool				_pending;		// a central directory is still to be written (unseekable streams)
		#endregion

		#region Events
		/// <summary>
		/// Raised before each entry is added or extracted; Cancel stops the operation.
		/// </summary>
		public event ZipProgressEventHandler Progress;

		/// <summary>
		/// Raised with a folder's files before they are added; a file set to null in the array is
		/// left out, Cancel leaves out the folder's contents.
		/// </summary>
		public event ZipFilterEventHandler Filter;

		/// <summary>
		/// Raised when an entry fails; without a handler the exception is thrown.
		/// </summary>
		public event ZipFailEventHandler Fail;
		#endregion

		#region Constructors
		/// <summary>
		/// Opens the archive at path, or creates it when there is none.
		/// </summary>
		public ZipArchive(string path)
			: this(new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None), true)
		{
		}

		/// <summary>
		/// Reads an archive from the stream, or starts a new one when the stream is empty.
		/// </summary>
		public ZipArchive(Stream stream)
			: this(stream, false)
		{
		}

		private ZipArchive(Stream stream, bool ownsStream)
		{
			_stream = stream;
			_ownsStream = ownsStream;
			_entries = new ZipEntryCollection(this);

			if (stream.CanSeek && 0 < stream.Length)
			{
				ReadCentralDirectory();
			}
		}
		#endregion

		#region Public properties and methods
		public ZipEntryCollection Entries
		{
			get { return _entries; }
		}

		/// <summary>
		/// Writes what is pending and closes the archive (and its file, when opened from a path).
		/// </summary>
		public void Close()
		{
			if (null == _stream)
			{
				return;
			}
			if (_pending)
			{
				WriteCentralDirectory();
			}
			_stream.Flush();
			if (_ownsStream)
			{
				_stream.Close();
			}
			_stream = null;
		}

		public void Dispose()
		{
			Close();
		}
		#endregion

		#region Internal methods
		internal Stream GetArchiveStream()
		{
			return _stream;
		}

		/// <summary>
		/// Writes the central directory and end record after the last entry.
		/// </summary>
		internal void Update()
		{
			if (_stream.CanSeek)
			{
				WriteCentralDirectory();
			}
			else
			{
				_pending = true;
			}
		}

		internal int InternalAdd(Stream stream, ZipEntry[] entries, bool recursive)
		{
			ArrayList list = new ArrayList();
			foreach (ZipEntry entry in entries)
			{
				if (null == entry.Archive)
				{
					entry.SetArchive(this);
					entry.HasDataDescriptor = !stream.CanSeek;
				}
				string name = Path.GetFileName(entry.FullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
				Collect(list, entry, name, recursive);
			}

			int added = 0;
			for (int i = 0; i < list.Count; i++)
			{
				ZipEntry entry = (ZipEntry) list[i];
				if (Cancelled(entry, i, list.Count))
				{
					break;
				}
				try
				{
					if (stream.CanSeek)
					{
						stream.Position = _dataEnd;
					}
					entry.SetArchiveFileOffset(_dataEnd);
					entry.WriteTo(stream);
					_dataEnd += entry.ArchiveFileSize;
					_entries.GetZipEntries().Add(entry);
					added++;
				}
				catch (Exception ex)
				{
					// The entry's data has overwritten the central directory: write it again
					// before the failure may be passed on.
					Update();
					if (!Recover(entry, ex))
					{
						break;
					}
				}
			}
			return added;
		}

		internal void InternalRemove(Stream stream, ZipEntry[] entries, bool recursive)
		{
			if (!stream.CanSeek)
			{
				throw new ZipException(RS.GetResourceString("Zip NoSeek"));
			}

			ArrayList removed = new ArrayList();
			foreach (ZipEntry entry in entries)
			{
				removed.AddRange(Select(entry, recursive));
			}

			// In offset order each entry's bytes run up to the next entry's offset, so the kept ones
			// can be moved down over the gaps one after the other.
			ArrayList all = new ArrayList(_entries.GetZipEntries());
			all.Sort(new ZipEntryLocalFileHeaderComparer());
			long write = 0;
			for (int i = 0; i < all.Count; i++)
			{
				ZipEntry entry = (ZipEntry) all[i];
				long end = (i + 1 < all.Count) ? ((ZipEntry) all[i + 1]).ArchiveFileOffset : _dataEnd;
				if (removed.Contains(entry))
				{
					_entries.GetZipEntries().Remove(entry);
					continue;
				}
				MoveBytes(stream, entry.ArchiveFileOffset, write, end - entry.ArchiveFileOffset);
				long size = end - entry.ArchiveFileOffset;
				entry.SetArchiveFileOffset(write);
				write += size;
			}
			_dataEnd = write;
		}

		internal void InternalExtractTo(Stream stream, ZipEntry entry, string path, bool recursive)
		{
			ArrayList list = Select(entry, recursive);
			for (int i = 0; i < list.Count; i++)
			{
				ZipEntry item = (ZipEntry) list[i];
				if (Cancelled(item, i, list.Count))
				{
					break;
				}
				try
				{
					string target = Path.Combine(path, item.FileName);
					if (item.IsDirectory)
					{
						Directory.CreateDirectory(target);
						continue;
					}
					Directory.CreateDirectory(Path.GetDirectoryName(target));
					using (FileStream file = new FileStream(target, FileMode.Create, FileAccess.Write))
					{
						CopyData(stream, item, file);
					}
					File.SetLastWriteTime(target, item.LastModifiedDateTime);
				}
				catch (Exception ex)
				{
					if (!Recover(item, ex))
					{
						break;
					}
				}
			}
		}

		internal bool InternalTest(Stream stream, ZipEntry entry, bool recursive)
		{
			foreach (ZipEntry item in Select(entry, recursive))
			{
				try
				{
					if (!item.IsDirectory && item.CRC32 != CopyData(stream, item, Stream.Null))
					{
						return false;
					}
				}
				catch (Exception)
				{
					return false;
				}
			}
			return true;
		}
		#endregion

		#region Private methods
		private void ReadCentralDirectory()
		{
			// The end record is the last thing in the file, followed only by its comment.
			long position = _stream.Length - 22;
			long stop = Math.Max(0, position - 65535);
			BinaryReader reader = new BinaryReader(_stream);
			for (; position >= stop; position--)
			{
				_stream.Position = position;
				if (EndOfCentralDirectory.ENDHEADERMAGIC == reader.ReadUInt32())
				{
					break;
				}
			}
			if (position < stop)
			{
				throw new ZipException(RS.GetResourceString("Zip BadArchive"));
			}

			_stream.Position = position;
			EndOfCentralDirectory end = new EndOfCentralDirectory();
			end.Read(_stream);

			_stream.Position = end.OffsetCD;
			for (int i = 0; i < end.TotalEntriesCD; i++)
			{
				CentralFileHeader header = new CentralFileHeader();
				header.Read(_stream);
				_entries.GetZipEntries().Add(new ZipEntry(this, header));
			}
			_dataEnd = end.OffsetCD;
		}

		private void WriteCentralDirectory()
		{
			_pending = false;
			if (_stream.CanSeek)
			{
				_stream.Position = _dataEnd;
			}

			MemoryStream directory = new MemoryStream();
			foreach (ZipEntry entry in _entries)
			{
				new CentralFileHeader(entry).Write(directory);
			}
			directory.WriteTo(_stream);

			EndOfCentralDirectory end = new EndOfCentralDirectory();
			end.ThisDiskEntriesCD = (ushort) _entries.Count;
			end.TotalEntriesCD = (ushort) _entries.Count;
			end.SizeCD = (uint) directory.Length;
			end.OffsetCD = (uint) _dataEnd;
			end.Write(_stream);

			if (_stream.CanSeek)
			{
				_stream.SetLength(_stream.Position);
			}
			_stream.Flush();
		}

		/// <summary>
		/// Adds the entry under name, and a folder's contents after it when recursive.
		/// </summary>
		private void Collect(ArrayList list, ZipEntry entry, string name, bool recursive)
		{
			entry.SetFileName(entry.IsDirectory ? name + Path.DirectorySeparatorChar : name);
			list.Add(entry);
			if (!entry.IsDirectory || !recursive)
			{
				return;
			}

			FileSystemInfo[] files = new DirectoryInfo(entry.FullPath).GetFileSystemInfos();
			ZipFilterEventArgs args = new ZipFilterEventArgs(entry.FullPath, files, files.Length);
			if (null != Filter)
			{
				Filter(this, args);
			}
			if (args.Cancel)
			{
				return;
			}
			foreach (FileSystemInfo file in args.GetFilteredFiles())
			{
				if (null != file)
				{
					Collect(list, new ZipEntry(this, file.FullName, entry.CompressionLevel), entry.FileName + file.Name, true);
				}
			}
		}

		/// <summary>
		/// The entry, and when it is a folder and recursive, the entries within it.
		/// </summary>
		private ArrayList Select(ZipEntry entry, bool recursive)
		{
			ArrayList list = new ArrayList();
			foreach (ZipEntry item in _entries)
			{
				if (item == entry || (recursive && entry.IsDirectory && item.FileName.StartsWith(entry.FileName)))
				{
					list.Add(item);
				}
			}
			return list;
		}

		private bool Cancelled(ZipEntry entry, int current, int total)
		{
			ZipProgressEventArgs args = new ZipProgressEventArgs(entry, current, total);
			if (null != Progress)
			{
				Progress(this, args);
			}
			return args.Cancel;
		}

		/// <summary>
		/// Asks the Fail handler; true goes on with the next entry.
		/// </summary>
		private bool Recover(ZipEntry entry, Exception ex)
		{
			if (null == Fail)
			{
				throw ex;
			}
			ZipFailEventArgs args = new ZipFailEventArgs(entry, ex);
			Fail(this, args);
			if (args.ThrowException)
			{
				throw ex;
			}
			return ZipRecoveryAction.Abort != args.RecoveryAction;
		}

		/// <summary>
		/// Inflates the entry's data into destination and returns the CRC of what was written.
		/// </summary>
		private uint CopyData(Stream stream, ZipEntry entry, Stream destination)
		{
			if (ZipCompressionMethod.Store != entry.CompressionMethod && ZipCompressionMethod.Deflated != entry.CompressionMethod)
			{
				throw new ZipException(RS.GetResourceString("Zip NoMethod"), entry);
			}
			stream.Position = entry.ArchiveFileOffset;
			ZipEntry.ReadLocalFileHeader(stream);
			byte[] data = new BinaryReader(stream).ReadBytes((int) entry.CompressedSize);

			CRC32 crc = new CRC32();
			using (ZStream zStream = new ZStream(new MemoryStream(data), CompressionMode.Decompress,
				entry.CompressionLevel, CompressionStrategy.Default, -15, crc))
			{
				StreamUtilities.StreamCopy(zStream, destination, entry.UncompressedSize);
			}
			return crc.Checksum;
		}

		private static void MoveBytes(Stream stream, long from, long to, long count)
		{
			byte[] buffer = new byte[81920];
			while (0 < count && from != to)
			{
				stream.Position = from;
				int read = stream.Read(buffer, 0, (int) Math.Min(buffer.Length, count));
				stream.Position = to;
				stream.Write(buffer, 0, read);
				from += read;
				to += read;
				count -= read;
			}
		}
		#endregion
	}
}
