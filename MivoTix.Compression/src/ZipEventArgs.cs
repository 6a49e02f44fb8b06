using System;
using System.IO;

namespace MivoTix.Compression
{
	/// <summary>
	/// Provides a mechanism on reporting progress for ZIP operations
	/// on ZipArchive object.
	/// </summary>
	public class ZipProgressEventArgs : EventArgs
	{
		#region private variables

		private ZipEntry _entry;
		private int _current;
		private int _total;
		private bool _cancel;

		#endregion

		public ZipProgressEventArgs (ZipEntry entry, int current, int total)
		{
			_entry = entry;
			_current = current;
			_total = total;
		}
		/// <summary>
		/// Gets the percentage of which the operation has been done.
		/// </summary>
		public float Percent
		{
			get 
			{
				if (0 != _total)
				{
					if (_current < _total)
					{
						// Example: 3 of 12 entries gives 25 percent. A total of 0, or current at
						// or above total, reports 100.
						return (float) ((float) _current * 100.0 / (float) _total);
					}
				}

				return 100.0f; 
			}
		}

		/// <summary>
		/// Gets the ZipEntry being compressed.
		/// </summary>
		public ZipEntry Entry
		{
			get { return _entry; }
		}

		/// <summary>
		/// Gets the current amount of ZipEntries processed.
		/// </summary>
		public int Current
		{
			get { return _current; }
		}
		
		/// <summary>
		/// Gets the number of ZipEntries that will be processed.
		/// </summary>
		public int Total
		{
			get { return _total; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the operation should be canceled.
		/// </summary>
		public bool Cancel
		{
			get { return _cancel; }
			set { _cancel = value; }
		}
	}

	/// <summary>
	/// Provides a mechanism on custom filtering compression operation.
	/// </summary>
	public class ZipFilterEventArgs : EventArgs
	{
		#region private variables

		private string _directory;
		private FileSystemInfo[] _files;
		private int _filesFound;
		private bool _cancel;

		#endregion
		
		public ZipFilterEventArgs(string directory, FileSystemInfo[] files, int found)
		{
			_directory = directory;
			_files = files;
			_filesFound = found;
		}

		/// <summary>
		/// Gets the directory name is being provided filtering.
		/// </summary>
		public string DirectoryName
		{
			get { return _directory; }
		}

		/// <summary>
		/// Gets the number of files found in the specified directory.
		/// </summary>
		public int FilesFound
		{
			get { return _filesFound; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the operation should be canceled.
		/// </summary>
		public bool Cancel
		{
			get { return _cancel; }
			set { _cancel = value; }
		}

		/// <summary>
		/// Gets the filtered files to have included in the zip.
		/// </summary>
		/// <returns></returns>
		public FileSystemInfo[] GetFilteredFiles()
		{
			// Returns the array passed to the constructor, not a copy.
			return _files;
		}
	}

	/// <summary>
	/// Provides an event for when a file fails to process.
	/// </summary>
	public class ZipFailEventArgs : EventArgs
	{
		#region Private variables

		private ZipEntry _entry;
		private ZipRecoveryAction _recoveryAction;
		private System.Exception _exception;
		private bool _throwException;

		#endregion

		/// <summary>
		/// Create instance of a compression falure message.
		/// </summary>
		/// <param name="entry">Faulty entry.</param>
		/// <param name="exception"></param>
		public ZipFailEventArgs(ZipEntry entry, System.Exception exception)
		{
			_entry = entry;
			// Abort is the default, so an unhandled failure stops the operation unless a handler
			// sets another action.
			_recoveryAction = ZipRecoveryAction.Abort;
			_exception = exception;
		}

		/// <summary>
		/// Gets the faulty entry.
		/// </summary>
		public ZipEntry Entry
		{
			get { return _entry; }
		}

		/// <summary>
		/// Gets the exception.
		/// </summary>
		public System.Exception Exception
		{
			get { return _exception; }
		}

		/// <summary>
		/// Gets or sets action to be done when an error occurs.
		/// </summary>
		public ZipRecoveryAction RecoveryAction
		{
			get { return _recoveryAction; }
			set { _recoveryAction = value; }
		}

		/// <summary>
		/// Gets or sets a boolean value whether or not to throw exception.
		/// </summary>
		public bool ThrowException
		{
			get { return _throwException; }
			set { _throwException = value; }
		}
	}
}
