/*
 * Prunes a folder tree at the configured cleanup interval. Cleanup goes depth first: it recurses
 * only into subfolders that have none of IgnoreAttributes, deletes any subfolder that holds no
 * files, and then deletes the files in the current folder whose names match the kill patterns.
 * Errors on single files or folders are logged, and the walk goes on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DRADAVO.Client.Properties;
using DRADAVO.ExFile;
using DRADAVO.Client.Application;

namespace DRADAVO.Client
{
	public class FolderCleanup : BackgroundTask
	{
		const FileAttributes IgnoreAttributes = FileAttributes.ReadOnly | 
			FileAttributes.Hidden | 
			FileAttributes.System | 
			FileAttributes.Device | 
			FileAttributes.Temporary | 
			FileAttributes.ReparsePoint | 
			FileAttributes.Offline;

		DirectoryInfo _folder;
		string[] _filePatterns;
		string[] _killPatterns;
		DirMonitor _dirMonitor;
		bool _waitStable = true;

		public FolderCleanup(string path,
			string[] filePatterns,
			string[] killPatterns,
			bool waitStable)
		{
			this.Pause = TimeSpan.FromSeconds(Settings.Default.Background_Interval_FolderCleanupSeconds);
			_folder = new DirectoryInfo(path);
			_filePatterns = filePatterns;
			_killPatterns = killPatterns;
			_dirMonitor = new DirMonitor(path);
			_waitStable = waitStable;
		}

		private void DeleteInvalidFiles(DirectoryInfo folder)
		{
			List<FileInfo> fileInfoAL = new List<FileInfo>(folder.GetFiles("*.*", SearchOption.TopDirectoryOnly));

			foreach (FileInfo fileInfo in fileInfoAL)
			{
				try
				{
					if (!DirUtil.FilePatternsMatch(_killPatterns,fileInfo.Name))
						continue;

					fileInfo.Delete();
					Logger.LogVerbose("Removed file '{0}'",fileInfo.FullName);
				}
				catch(Exception e)
				{
					Logger.LogWarning(e.Message);
				}
			}
		}

		private void Cleanup(DirectoryInfo folder)
		{
			// This check runs again on every recursive call, not only for the root.
			if (_waitStable)
				if (!_dirMonitor.CheckStableFor(TimeSpan.FromSeconds(60)))
					return;

			Logger.LogVerbose("Cleanup folder: " + folder.FullName);

			List<DirectoryInfo> folderInfoAL = new List<DirectoryInfo>(folder.GetDirectories("*.*",SearchOption.TopDirectoryOnly));
			foreach (DirectoryInfo folderInfo in folderInfoAL)
			{
				// A folder with any ignored attribute is not entered, but the test below can still
				// remove it.
				if ((folderInfo.Attributes & IgnoreAttributes) == 0)
				{
					Cleanup(folderInfo);
				}

				// Only files are counted, so a folder holding only subfolders qualifies too, and
				// Delete(false) then fails and is just logged.
				if (folderInfo.GetFiles().Length == 0)
				{
					try
					{
						folderInfo.Delete(false);
						Logger.LogVerbose("Removed empty folder '{0}'",folderInfo.FullName);
					}
					catch(Exception e)
					{
						Logger.LogVerbose("Unable to delete directory {0} - {1}",folderInfo.FullName,e);
					}
				}
			}
			// Files in this folder are matched only after its subfolders are done; deeper folders
			// are handled by the recursion.
			DeleteInvalidFiles(folder);
		}

		public override void Execute()
		{
			Cleanup(_folder);
		}
	}
}
