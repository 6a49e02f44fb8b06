/*
 * Runs one FTP session for a channel. It marks progress active and asks the subclass whether there
 * is work. It then connects, logs in, optionally enables ModeZ compression, performs the
 * subclass's transfer and quits. Errors are logged rather than rethrown. The finally block
 * disconnects and resets progress on every path out of Run, including when DoStartTask declines.
 * One FTPClient is reused for every run of the task.
 */
using System;
using System.Threading;
using DRADAVO.FTP.Client;
using DRADAVO.FTP.Helpers;
using DRADAVO.Client.DRADAVO_SOAP;
using DRADAVO.Client.Application;
using DRADAVO.Client.Application.Helpers;
using DRADAVO.Client.Properties;

namespace DRADAVO.Client {
	/// <summary>
	/// Base ftp task for Tx/Rx
	/// </summary>
	public abstract class FTPTask : DRADAVO.Client.Application.Helpers.Task {
		#region Task Variables
		protected FTPChannel _channel;
		private String _taskname;
		#endregion
		#region Members
		protected FTPClient _ftpClient;
		public FTPTaskProgress TaskProgress = new FTPTaskProgress();
		#endregion

		public FTPTask(FTPChannel channel, string taskname) {
			_channel = channel;
			_taskname = taskname;

			_ftpClient = new FTPClient(null);
		}

		protected abstract Boolean DoStartTask();

		protected virtual void DoTask() {
		}

		public override void Run() {
			try {
				// Notify start
				TaskProgress.Active = true;

				if (!DoStartTask()) {
					return;
				}
				// Try and connect
				_ftpClient.Connect(Settings.Default.DRADAVO_FTP_Host);
				Logger.LogVerbose("Connected");

				// Login with the details
				_ftpClient.CmdLogin(Config.Current.DRADAVO_Login, Config.Current.DRADAVO_Password);
				Logger.LogVerbose("Logged in");

				// Enable compression (if requested)
				if (Settings.Default.DRADAVO_FTP_Compression) {
					_ftpClient.CmdModeZ();
					if (_ftpClient.IsModeZ) {
						Logger.LogVerbose("ModeZ Compression Enabled");
					}
				}

				// Perform some action
				DoTask();

				// Logoff the server
				_ftpClient.CmdQuit();
			} catch (ThreadAbortException) {
				// The runtime raises a ThreadAbortException from Abort again after this handler
				// and the finally block have run.
				Logger.LogInformation("Task aborted");
			} catch (Exception e) {
				Logger.LogError(e.Message);
				Logger.LogVerbose(e.ToString());
			} finally {
				// Disconnect ftp client
				_ftpClient.Disconnect();
				Logger.LogVerbose("Disconnected");

				// Notify stop
				TaskProgress.Reset();
				TaskProgress.Active = false;
			}
		}
	}
}
