/*
 * Binds one channel's configuration to a send task and a receive task, and derives the local and
 * remote folders those tasks use. The constructor creates the local root and the Send, Recieve and
 * Backup folders, then builds the tasks. The start methods begin a task only when it is idle. The
 * status reads combine the progress of both tasks.
 */
using System;
using System.IO;
using System.Timers;
using DRADAVO.FTP.Client;
using DRADAVO.FTP.Helpers;
using DRADAVO.ExFile;
using DRADAVO.Client.Application;
using DRADAVO.Client.Application.Forms;
using DRADAVO.Client.Application.Helpers;
using DRADAVO.Client.DRADAVO_SOAP;

namespace DRADAVO.Client {
	/// <summary>
	/// This manages a single channel
	/// <para>It allows Tx and Rx from it</para>
	/// </summary>
	public class FTPChannel {
		#region Private Members
		private FTPTaskTx _ftpTaskTx;
		private FTPTaskRx _ftpTaskRx;
		#endregion

		#region Public Members
		public DRADAVO_SOAP.ClientConfig ClientConfig;
		public DRADAVO_SOAP.ChannelConfig ChannelConfig;
		#endregion

		#region Constructors
		public FTPChannel(DRADAVO_SOAP.ClientConfig clientConfig, DRADAVO_SOAP.ChannelConfig channelConfig) {
			// Reference the channel object, just incase anything changes
			ClientConfig = clientConfig;
			ChannelConfig = channelConfig;

			// Try to create the local root path
			try {
				System.IO.Directory.CreateDirectory(clientConfig.LocalRoot);
			} catch (Exception) {
				// Any failure creating the root, such as an empty or malformed path, is replaced
				// by this message, and the original exception is discarded.
				throw new Exception("Local root directory is invalid - please enter setup!");
			}

			// Create the local paths
			System.IO.Directory.CreateDirectory(LocalChannelSendPath);
			System.IO.Directory.CreateDirectory(LocalChannelRecievePath);
			System.IO.Directory.CreateDirectory(LocalChannelBackupPath);

			// Create the ftp task handlers
			_ftpTaskTx = new FTPTaskTx(this);
			_ftpTaskRx = new FTPTaskRx(this);
		}

		public String LocalRoot {
			get { return ClientConfig.LocalRoot; }
		}

		private string LocalChannelPath {
			// Example: root C:\Data and alias A give C:\Data\A\, so the send folder is
			// C:\Data\A\Send\.
			get { return LocalRoot + "\\" + ChannelConfig.Alias + "\\"; }
		}

		public string LocalChannelSendPath {
			get { return LocalChannelPath + "Send\\"; }
		}

		public string LocalChannelRecievePath {
			get { return LocalChannelPath + "Recieve\\"; }
		}

		public string LocalChannelBackupPath {
			get { return LocalChannelPath + "Backup\\"; }
		}

		private string RemotePath {
			// Read from the current config on each call, so a changed login changes the remote
			// folders. Example: login L and alias A give /L/A/tx/.
			get { return "/" + Config.Current.DRADAVO_Login + "/"; }
		}

		public string RemoteSendPath {
			get { return RemotePath + ChannelConfig.Alias + "/tx/"; }
		}

		public string RemoteRecievePath {
			get { return RemotePath + ChannelConfig.Alias + "/rx/"; }
		}

		public Boolean IsTransfering {
			get { return _ftpTaskTx.IsExecuting || _ftpTaskRx.IsExecuting; }
		}

		public DateTime LastActive {
			get {
				// The later of the two times: the channel was last active when either direction was.
				if (_ftpTaskTx.TaskProgress.LastActive > _ftpTaskRx.TaskProgress.LastActive) {
					return _ftpTaskTx.TaskProgress.LastActive;
				} else {
					return _ftpTaskRx.TaskProgress.LastActive;
				}
			}
		}
		#endregion

		#region Public Task Control
		public void StartTransmit() {
			// IsExecuting is set before the work is queued, so a second call made before the
			// thread starts does not queue another run.
			if (!_ftpTaskTx.IsExecuting) {
				_ftpTaskTx.Start();
			}
		}

		public void StartReceive() {
			if (!_ftpTaskRx.IsExecuting) {
				_ftpTaskRx.Start();
			}
		}

		public void Abort() {
			_ftpTaskTx.Abort();
			_ftpTaskRx.Abort();
		}
		#endregion


		#region Gets
		public FTPTaskProgress TaskProgressTx {
			get { return _ftpTaskTx.TaskProgress; }
		}
		public FTPTaskProgress TaskProgressRx {
			get { return _ftpTaskRx.TaskProgress; }
		}
		#endregion
	}
}
