using System;

namespace MivoTix.Compression
{
	/// <summary>
	/// Raised for archives and entries that cannot be read or written.
	/// </summary>
	public class ZipException : Exception
	{
		private ZipEntry _entry;

		public ZipException(string message) : base(message)
		{
		}

		public ZipException(string message, ZipEntry entry) : base(message)
		{
			_entry = entry;
		}

		/// <summary>
		/// Gets the entry the failure belongs to, or null.
		/// </summary>
		public ZipEntry Entry
		{
			get { return _entry; }
		}
	}
}
