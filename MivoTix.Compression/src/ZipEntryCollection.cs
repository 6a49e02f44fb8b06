using System;
using System.Collections;
using System.Diagnostics;
using System.IO;

namespace MivoTix.Compression
{
	/// <summary>
	/// Provides a collection and comparison mechanism to sort ZipLocalFileHeader objects.
	/// </summary>
	public class ZipEntryLocalFileHeaderComparer : IComparer
	{
		/// <summary>
		/// Compares two ZipEntry objects.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public virtual int Compare(Object x, Object y) 
		{
			if (!typeof (ZipEntry).IsInstanceOfType(x))
			{
				throw new ArgumentException("Object x is not an instance of type ZipEntry");
			}

			if (!typeof (ZipEntry).IsInstanceOfType(y))
			{
				throw new ArgumentException("Object y is not an instance of type ZipEntry");
			}
			
			// Orders entries by local header offset. Convert.ToInt32 throws OverflowException when
			// two offsets differ by more than the int range.
			return Convert.ToInt32 (((ZipEntry) x).ArchiveFileOffset - ((ZipEntry) y).ArchiveFileOffset);
		} 
	}
	
	/// <summary>  
	/// Represents a collection of ZipEntry objects sotred within a ZipArchive.
	/// </summary>
	public class ZipEntryCollection : ICollection
	{
		#region Private variables

		private ZipArchive _archive;	
		private ArrayList _zipEntries;

		#endregion

		internal ZipEntryCollection(ZipArchive archive)
		{
			_archive = archive;
			_zipEntries = new ArrayList();
		}

		#region Public Properties

		/// <summary>
		/// Gets the number of ZipEntry objects contained in this ZipArchive.
		/// </summary>
		public virtual int Count
		{
			get { return _zipEntries.Count; }
		}		

		/// <summary>
		/// Gets an object that can be used to synchronize access to the ZipEntriesCollection.
		/// </summary>
		public virtual Object SyncRoot
		{
			get { return _zipEntries.SyncRoot; }
		}

		/// <summary>
		/// Gets a value indicating whether this collection allows only one thread
		/// at any time to access the ZipEntryCollection.
		/// </summary>
		public virtual bool IsSynchronized
		{
			get { return _zipEntries.IsSynchronized; }
		}

		/// <summary>
		/// Gets the individual ZipEntry object in the collection by an index.
		/// </summary>
		/// <param name="index">Index in the collection.</param>
		/// <returns></returns>
		public ZipEntry this[int index]
		{
			get
			{
				return (ZipEntry) _zipEntries[index];
			}
			set
			{
				_zipEntries[index] = value;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets an enumerator object enabling caller to iterate the ZipEntryCollection.
		/// </summary>
		/// <returns>Enumerator for the ZipEntryCollection.</returns>
		public virtual IEnumerator GetEnumerator()
		{
			return _zipEntries.GetEnumerator();
		}

		/// <summary>
		/// Copy the current ZipEntryCollection to an array of ZipEntry objects.
		/// </summary>
		/// <param name="entries">Array of ZipEntry objects.</param>
		/// <param name="index">Index of ZipEntry objects to begin with.</param>
		public void CopyTo(ZipEntry[] entries, int index)
		{
			_zipEntries.CopyTo(entries, index);
		}

		/// <summary>
		/// Copy the current ZIP entry collection to an array.
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		public virtual void CopyTo(Array array, int index)
		{
			_zipEntries.CopyTo (array, index);
		}

		/// <summary>
		/// Add a ZipEntry to this collection.
		/// </summary>
		/// <param name="entry">ZipEntry to be added to the collection.</param>
		/// <param name="recursive">Whether to compress the directory recursively if the ZipEntry is a directory.</param>
		/// <returns></returns>
		public int Add (ZipEntry entry, bool recursive)
		{
			// The collection is made only by its archive, so _archive is expected to be set.
			Debug.Assert (null != _archive);

			if (null == entry)
			{
				throw new ArgumentNullException ("entry", RS.GetResourceString ("Zip EntryNotNull"));
			}

			Stream underlyingStream = _archive.GetArchiveStream();
			Debug.Assert (null != underlyingStream);

			ZipEntry[] entries = new ZipEntry[1];
			entries[0] = entry;
			
			// Delegate the function to the ZipArchive class
			int addedEntries = _archive.InternalAdd (underlyingStream, entries, recursive);

			// Always write out to flush the stream;
			_archive.Update();

			return addedEntries;
		}

		/// <summary>
		/// Adds a ZipEntry to this collection. Like a directory, file added into compressed
		/// archive is not compressed recursively.
		/// </summary>
		/// <param name="entry">ZipEntry to be added to the collection.</param>
		/// <returns></returns>
		public int Add (ZipEntry entry)
		{
			return Add (entry, false);
		}

		/// <summary>
		/// Remove a ZipEntry object from the ZipEntryCollection.
		/// </summary>
		/// <param name="entry">Zip Entry to be removed.</param>
		/// <param name="recursive">Whether to remove the directory recursively if the entry to 
		/// be removed is a directory.</param>
		public void Remove (ZipEntry entry, bool recursive)
		{
			Debug.Assert (null != _archive);

			if (null == entry)
			{
				throw new ArgumentNullException ("entry", RS.GetResourceString ("Zip EntryNotNull"));
			}

			Stream underlyingStream = _archive.GetArchiveStream();
			Debug.Assert (null != underlyingStream);

			ZipEntry[] entries = new ZipEntry[1];
			entries[0] = entry;

			// Delegate the function to the ZipArchive class
			_archive.InternalRemove (underlyingStream, entries, recursive);

			// Always update the compressed archive
			_archive.Update();
		}

		/// <summary>
		/// Removes a ZipEntry object from the ZipEntryCollection, not recursively.
		/// </summary>
		/// <param name="entry">Zip Entry to be removed.</param>
		public void Remove (ZipEntry entry)
		{
			Remove (entry, false);
		}

		/// <summary>
		/// Extract a specified files and folders to the file system. 
		///	</summary>
		/// <param name="entry">Zip entry to be extracted.</param>
		/// <param name="path">Location in the file system for the extracted files.</param>
		/// <param name="recursive">Whether to extract the entire directory recursively if the entry to 
		/// be extracted is a directory.</param>
		public void ExtractTo (ZipEntry entry, String path, bool recursive) 
		{
			Debug.Assert (null != _archive);
			
			if (null == entry)
			{
				throw new ArgumentNullException ("entry", RS.GetResourceString ("Zip EntryNotNull"));
			}
			if (null == path)
			{
				throw new ArgumentNullException ("path", RS.GetResourceString ("Zip PathNotNull"));
			}

			Stream underlyingStream = _archive.GetArchiveStream();
			Debug.Assert (null != underlyingStream);

			// Delegate the operation to the ZipArchive object.
			_archive.InternalExtractTo (underlyingStream, entry, path, recursive);
		}

		/// <summary>
		/// Extract a specified files and folders to the file system. 
		/// </summary>
		/// <param name="entry">Zip entry to be extracted.</param>
		/// <param name="path">Location in the file system for the extracted files.</param>
		public void ExtractTo (ZipEntry entry, String path)
		{
			// Delegate the task to the ExtractTo overloaded methods with parameter
			// recursive set to false
			ExtractTo (entry, path, false);
		}

		/// <summary>
		/// Checks the integrity of the ZipEntry i.e. compute CRC and validate
		/// Returns true on success, false on invalid format.
		/// </summary>
		/// <param name="entry">The entry to test.</param>
		/// <param name="recursive">If the ZipEntry is a directory, whether to validate recursively.</param>
		/// <returns>True the entry is valid, otherwise false.</returns>
		public bool Test (ZipEntry entry, bool recursive)
		{
			Debug.Assert (null != _archive);
			
			if (null == entry)
			{
				throw new ArgumentNullException ("entry", RS.GetResourceString ("Zip EntryNotNull"));
			}

			Stream underlyingStream = _archive.GetArchiveStream();
			Debug.Assert (null != underlyingStream);

			// Delegate the test operation to the ZipArchive class
			return _archive.InternalTest (underlyingStream, entry, recursive);
		}

		/// <summary>
		/// Validate the ZipEntry is intact.
		/// </summary>
		/// <param name="entry">The entry to test.</param>
		/// <returns>True the entry is valid, otherwise false.</returns>
		public bool Test (ZipEntry entry)
		{
			// Delegate the task to the Test overloaded method with the 
			// recursive boolean is set to false.
			return Test (entry, false);
		}

		/// <summary>
		/// Gets the index of a ZipEntry in the ZipEntryCollection.
		/// </summary>
		/// <param name="entry">The ZipEntry to search.</param>
		/// <returns>Index of entry, -1 for notfound.</returns>
		public int IndexOf(ZipEntry entry)
		{
			if (null == entry)
			{
				throw new ArgumentNullException ("entry", RS.GetResourceString ("Zip EntryNotNull"));
			}

			int index;
			int entryIndex = -1;
			for (index = 0; index < _zipEntries.Count; index++)
			{
				// Matching is by reference, so an equal but separate ZipEntry gives -1.
				if (entry == _zipEntries[index])
				{
					// Equal objects, not string equality.
					entryIndex = index;
					break;
				}
			}
			return entryIndex;
		}

		/// <summary>
		/// Get the index of the ZipEntry in the collection based on a name.
		/// </summary>
		/// <param name="file">The file name to check.</param>
		/// <returns>Index of the file, -1 for notfound.</returns>
		public int IndexOf (string file)
		{
			int index;
			int i = -1;
			for (index = 0; index < _zipEntries.Count; index++)
			{
				// Names are compared with ordinal, case-sensitive string equality. The first match
				// wins, so with duplicate names later entries are never found.
				if (((ZipEntry) _zipEntries[index]).FileName == file)
				{
					i = index;
					break;
				}
			}
			return i;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Returns the live list rather than a copy, so the archive's changes to it show up in this
		/// collection.
		/// </summary>
		internal ArrayList GetZipEntries()
		{
			return _zipEntries;
		}

		#endregion
	}
}
