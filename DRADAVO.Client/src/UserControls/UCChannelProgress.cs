/*
 * Shows a channel's name as the group title and its send and receive progress in two child
 * controls. ftpChannel must be set before UpdateProgress, which reads it directly.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DRADAVO.Client.UserControls {
	public partial class UCChannelProgress : XtraUserControl {
		public FTPChannel ftpChannel = null;

		public UCChannelProgress() {
			InitializeComponent();
		}

		#region Gets
		public UCFTPProgress TxProgress {
			get { return ftpProgressSend; }
		}
		public UCFTPProgress RxProgress {
			get { return ftpProgressReceive; }
		}
		#endregion

		public void UpdateProgress() {
			// Update Title
			if (groupControl1.Text != ftpChannel.ChannelConfig.Name) {
				groupControl1.Text = ftpChannel.ChannelConfig.Name;
			}

			TxProgress.UpdateProgress(ftpChannel.TaskProgressTx);
			RxProgress.UpdateProgress(ftpChannel.TaskProgressRx);
		}
	}
}
