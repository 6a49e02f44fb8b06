using System;
using System.IO;
using DRADAVO.FTP.Client;
using DRADAVO.FTP.Helpers;
using DRADAVO.Client.DRADAVO_SOAP;
using DRADAVO.Client.Application;
using DRADAVO.Client.Application.Helpers;
using DRADAVO.ExFile;

namespace DRADAVO.Client {
	public class FTPTaskRx : FTPTask {
		#region Constructor
		public FTPTaskRx(FTPChannel channel)
			: base(channel, "Receive") {
		}
		#endregion

		protected override void DoTask() {
			// Recieve files and folders
			RecieveFilesFolders();
		}

		/// <summary>
		/// Loops until the remote listing is empty, so files that arrive during the session are
		/// also fetched.
		/// </summary>
		private void RecieveFilesFolders() {
			// Get the directories
			DirectoryInfo ldir = new DirectoryInfo(_channel.LocalChannelRecievePath);
			DirectoryInfo lbak = new DirectoryInfo(_channel.LocalChannelBackupPath);

			// Enter the directory
			_ftpClient.CmdCurrentDirectory(_channel.RemoteRecievePath);

			// Reset the progress
			TaskProgress.Reset();

			// Get the directory list
			FTPFile[] files;

			// Download until no files remain
			do {
				// Recieve a list of all the files
				files = _ftpClient.CmdDir("", FTPClient.DirMode.enhanced);

				// Calculate the total bytes
				foreach (FTPFile file in files) {
					TaskProgress.TotalProgress.BytesTotal += file.Size;
				}

				// Update file count
				TaskProgress.TotalCount += files.Length;

				// Download the remote file
				foreach (FTPFile file in files) {
					TaskProgress.LastActive = DateTime.Now;
					TaskProgress.CurrentCount++;

					// Calculate local file names
					string localsource = ResolveLocalPath(ldir, FTPFilename.FromSafe(file.Filename));
					string localbackup = ResolveLocalPath(lbak, FTPFilename.FromSafe(file.Filename));

					// Ensure the directory exists
					string localsourcedir = Path.GetDirectoryName(localsource);
					string localbackupdir = Path.GetDirectoryName(localbackup);
					Directory.CreateDirectory(localsourcedir);
					Directory.CreateDirectory(localbackupdir);

					// Calculate temp local file name
					string localsource_tmp = localsource + ".tmp";

					// Calculate remote file name
					string remotesource = file.Filename;

					// Update the progress
					TaskProgress.CurrentFilename = FTPFilename.FromSafe(remotesource);

					// Download to temp
					_ftpClient.CmdDownload(remotesource, localsource_tmp, TaskProgress.CurrentProgress);

					// Delete the remote file
					_ftpClient.CmdDelete(remotesource);

					// Move a copy to the backup
					FileUtil.Copy(localsource_tmp, localbackup, ExDestFileOption.overwrite);
					FileUtil.Move(localsource_tmp, ref localsource, ExDestFileOption.overwrite);

					long bKB = ByteCalculator.KB(TaskProgress.CurrentProgress.BytesTransfered);
					long bps = ByteCalculator.KB(TaskProgress.CurrentProgress.BytesPerSecond);
					Logger.LogInformation("File received '{0:s}' {1:d}KB ({2}KB/sec)", TaskProgress.CurrentFilename, bKB, bps);
					// Update the progress
					TaskProgress.TotalProgress.Progress(TaskProgress.TotalProgress.BytesTransfered + file.Size, TaskProgress.TotalProgress.BytesTotal);
				}
			} while (files.Length > 0);
		}

		/// <summary>
		/// Throws when a name like ..\x escapes baseDir. The trailing separator stops a sibling
		/// folder such as Recieve2 from passing the prefix check.
		/// </summary>
		private static string ResolveLocalPath(DirectoryInfo baseDir, string relativeName) {
			string basePath = Path.GetFullPath(baseDir.FullName);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
				basePath += Path.DirectorySeparatorChar;
			}
			string fullPath = Path.GetFullPath(basePath + relativeName);
			if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)) {
				throw new IOException("Remote filename '" + relativeName + "' resolves outside the local folder");
			}
			return fullPath;
		}

		/// <summary>
		/// Always true, because the remote file list is only known after connecting.
		/// </summary>
		protected override Boolean DoStartTask() {
			return true;
		}
	}
}
