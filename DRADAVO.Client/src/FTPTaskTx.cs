using System;
using System.IO;
using DRADAVO.FTP.Client;
using DRADAVO.FTP.Helpers;
using DRADAVO.Client.DRADAVO_SOAP;
using DRADAVO.Client.Application;
using DRADAVO.Client.Application.Helpers;
using DRADAVO.ExFile;

namespace DRADAVO.Client {
	public class FTPTaskTx : FTPTask {
		#region Constructor
		public FTPTaskTx(FTPChannel channel)
			: base(channel, "Send") {
		}
		#endregion

		#region Task Delegate
		protected override void DoTask() {
			TransferFilesFolders();
		}
		#endregion

		/// <summary>
		/// Loops until a fresh scan finds no files, so files that arrive during an upload are sent
		/// in the same session.
		/// </summary>
		private void TransferFilesFolders() {
			// Reset the progress
			TaskProgress.Reset();

			// Get the directories
			DirectoryInfo ldir = new DirectoryInfo(_channel.LocalChannelSendPath);

			// Enter the directory
			_ftpClient.CmdCurrentDirectory(_channel.RemoteSendPath);

			// Get the files to transfer
			FileInfo[] files;

			// Upload until no files remain
			do {
				// Rebuild the file list
				files = DirUtil.GetFiles(ldir, _channel.ChannelConfig.FilePatterns, true);

				// Calculate the total bytes
				foreach (FileInfo file in files) {
					TaskProgress.TotalProgress.BytesTotal += file.Length;
				}

				// Update file count
				TaskProgress.TotalCount += files.Length;

				// Upload the local file
				foreach (FileInfo file in files) {
					TaskProgress.LastActive = DateTime.Now;
					TaskProgress.CurrentCount++;

					// Calculate source filename
					string source = file.FullName;
					string localname = source.Substring(ldir.FullName.Length);

					// Calculate remote file names
					string remotename = FTPFilename.ToSafe(localname);
					string remotename_tmp = remotename + ".tmp";

					// Update the progress
					TaskProgress.CurrentFilename = localname;

					// Upload a file
					_ftpClient.CmdUpload(source, remotename_tmp, TaskProgress.CurrentProgress);

					// Rename remote file
					_ftpClient.CmdRename(remotename_tmp, remotename);

					// Update the progress
					TaskProgress.TotalProgress.Progress(TaskProgress.TotalProgress.BytesTransfered + file.Length, TaskProgress.TotalProgress.BytesTotal);

					// Delete local file
					File.Delete(source);

					long bKB = ByteCalculator.KB(TaskProgress.CurrentProgress.BytesTransfered);
					long bps = ByteCalculator.KB(TaskProgress.CurrentProgress.BytesPerSecond);
					Logger.LogInformation("File sent '{0:s}' {1:d}KB ({2}KB/sec)", TaskProgress.CurrentFilename, bKB, bps);
				}
			} while (files.Length > 0);
		}

		/// <summary>
		/// Returns false when nothing matches the patterns, so no connection is made.
		/// </summary>
		protected override Boolean DoStartTask() {
			// Count the folders to transmit
			DirectoryInfo ldir = new DirectoryInfo(_channel.LocalChannelSendPath);
			FileInfo[] files = DirUtil.GetFiles(ldir, _channel.ChannelConfig.FilePatterns, true);

			return files.Length > 0;
		}
	}
}
