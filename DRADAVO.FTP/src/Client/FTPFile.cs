/*
 * One directory entry built by CmdDir, which sets Size to -1 for name-only listings and Date to
 * DateTime.MinValue.
 */
using System;

namespace DRADAVO.FTP.Client
{
	/// <summary>
	/// Represents a remote file
	/// </summary>
	public class FTPFile
	{
		public string Filename;
		public Int64 Size;
		public DateTime Date;

		public FTPFile(string filename, Int64 size, DateTime date)
		{
			Filename = filename;
			Size = size;
			Date = date;
		}
	}
}
