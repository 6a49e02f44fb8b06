/*
 * Holds transfer progress: overall and current-file counts and progress, the current file name, an
 * activity flag and the last activity time.
 */
using System;
using DRADAVO.FTP.Helpers;

namespace DRADAVO.Client.Application
{
	public class FTPTaskProgress
	{
		public long TotalCount = 0;
		public FTPProgress TotalProgress = new FTPProgress();
		public string CurrentFilename = "";
		public long CurrentCount = 0;
		public FTPProgress CurrentProgress = new FTPProgress();
		public bool Active = false;
		public DateTime LastActive = DateTime.Now;
		
		public FTPTaskProgress()
		{}

		/// <summary>
		/// Clears counts, both progress objects and the file name, and sets LastActive to now;
		/// Active is left as it was.
		/// </summary>
		public void Reset()
		{
			TotalProgress.Reset();
			TotalCount = 0;
			
			CurrentProgress.Reset();
			CurrentFilename = "";
			CurrentCount = 0;
			LastActive = DateTime.Now;
		}
	}
}
