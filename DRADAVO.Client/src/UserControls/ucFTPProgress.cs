/*
 * A Windows Forms user control that shows an FTP task's total progress, current-file progress and
 * file name as labels and two progress bars inside a captioned group. UpdateProgress reads an
 * FTPTaskProgress snapshot, turns byte counts into KB with ByteCalculator.KB and remaining times
 * into text with ToMMSString, then passes the five results to InternalUpdate. The _inActive flag
 * carries state from one call to the next and decides whether an inactive snapshot is shown. Title
 * reads and writes the group caption. The constructor runs InitializeComponent before any other
 * member can touch the controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DRADAVO.ExFile;
using DRADAVO.Client.Application;

namespace DRADAVO.Client.UserControls
{
	/// <summary>
	/// Shows total and per-file transfer progress; as a Windows Forms control it must be updated on
	/// the UI thread.
	/// </summary>
	public class UCFTPProgress : DevExpress.XtraEditors.XtraUserControl
	{
		/// <summary>
		/// Owns imageList1, because the list is created with this container, so disposing
		/// components also releases the list.
		/// </summary>
		private IContainer components;
		private Label lblTransfer;
		private DevExpress.XtraEditors.LabelControl lblFilename;
		private DevExpress.XtraEditors.LabelControl lblCurrent;
		private ImageList imageList1;
		private DevExpress.XtraEditors.ProgressBarControl pbCurrent;
		private DevExpress.XtraEditors.ProgressBarControl pbTotal;
		private DevExpress.XtraEditors.GroupControl grpFTPProgress;
		private DevExpress.XtraEditors.LabelControl lblTotal;
		/// <summary>
		/// True once an inactive update has been shown; further inactive updates are skipped.
		/// </summary>
		bool _inActive = false;

		/// <summary>
		/// The container is released only when disposing is true; base.Dispose runs in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Controls docked Top stack in the reverse of their Controls.Add order, so lblTotal, added
		/// last, sits at the top, followed by pbTotal, lblCurrent, pbCurrent and lblFilename;
		/// lblTransfer is not docked and stays at 0,0.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCFTPProgress));
			this.lblTransfer = new System.Windows.Forms.Label();
			this.lblFilename = new DevExpress.XtraEditors.LabelControl();
			this.lblCurrent = new DevExpress.XtraEditors.LabelControl();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.pbCurrent = new DevExpress.XtraEditors.ProgressBarControl();
			this.pbTotal = new DevExpress.XtraEditors.ProgressBarControl();
			this.grpFTPProgress = new DevExpress.XtraEditors.GroupControl();
			this.lblTotal = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)(this.pbCurrent.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbTotal.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpFTPProgress)).BeginInit();
			this.grpFTPProgress.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblTransfer
			// 
			this.lblTransfer.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.lblTransfer.ForeColor = System.Drawing.Color.Red;
			this.lblTransfer.Location = new System.Drawing.Point(0, 0);
			this.lblTransfer.Name = "lblTransfer";
			this.lblTransfer.Size = new System.Drawing.Size(18, 18);
			this.lblTransfer.TabIndex = 0;
			this.lblTransfer.Text = "•";
			this.lblTransfer.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblTransfer.Visible = false;
			// 
			// lblFilename
			// 
			this.lblFilename.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lblFilename.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblFilename.Location = new System.Drawing.Point(22, 50);
			this.lblFilename.Name = "lblFilename";
			this.lblFilename.Size = new System.Drawing.Size(292, 13);
			this.lblFilename.TabIndex = 15;
			this.lblFilename.Text = "labelControl1";
			// 
			// lblCurrent
			// 
			this.lblCurrent.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lblCurrent.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblCurrent.Location = new System.Drawing.Point(22, 27);
			this.lblCurrent.Name = "lblCurrent";
			this.lblCurrent.Size = new System.Drawing.Size(292, 13);
			this.lblCurrent.TabIndex = 13;
			this.lblCurrent.Text = "labelControl1";
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			// 
			// pbCurrent
			// 
			this.pbCurrent.Dock = System.Windows.Forms.DockStyle.Top;
			this.pbCurrent.Location = new System.Drawing.Point(22, 40);
			this.pbCurrent.Name = "pbCurrent";
			this.pbCurrent.Size = new System.Drawing.Size(292, 10);
			this.pbCurrent.TabIndex = 14;
			// 
			// pbTotal
			// 
			this.pbTotal.Dock = System.Windows.Forms.DockStyle.Top;
			this.pbTotal.Location = new System.Drawing.Point(22, 17);
			this.pbTotal.Name = "pbTotal";
			this.pbTotal.Size = new System.Drawing.Size(292, 10);
			this.pbTotal.TabIndex = 12;
			// 
			// grpFTPProgress
			// 
			this.grpFTPProgress.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.grpFTPProgress.Appearance.Options.UseBackColor = true;
			this.grpFTPProgress.CaptionLocation = DevExpress.Utils.Locations.Left;
			this.grpFTPProgress.Controls.Add(this.lblTransfer);
			this.grpFTPProgress.Controls.Add(this.lblFilename);
			this.grpFTPProgress.Controls.Add(this.pbCurrent);
			this.grpFTPProgress.Controls.Add(this.lblCurrent);
			this.grpFTPProgress.Controls.Add(this.pbTotal);
			this.grpFTPProgress.Controls.Add(this.lblTotal);
			this.grpFTPProgress.Cursor = System.Windows.Forms.Cursors.Default;
			this.grpFTPProgress.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grpFTPProgress.Location = new System.Drawing.Point(0, 0);
			this.grpFTPProgress.Name = "grpFTPProgress";
			this.grpFTPProgress.Padding = new System.Windows.Forms.Padding(4);
			this.grpFTPProgress.Size = new System.Drawing.Size(318, 73);
			this.grpFTPProgress.TabIndex = 8;
			this.grpFTPProgress.Text = "Send";
			// 
			// lblTotal
			// 
			this.lblTotal.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lblTotal.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblTotal.Location = new System.Drawing.Point(22, 4);
			this.lblTotal.Name = "lblTotal";
			this.lblTotal.Size = new System.Drawing.Size(292, 13);
			this.lblTotal.TabIndex = 11;
			this.lblTotal.Text = "labelControl1";
			// 
			// UCFTPProgress
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.grpFTPProgress);
			this.Name = "UCFTPProgress";
			this.Size = new System.Drawing.Size(318, 73);
			((System.ComponentModel.ISupportInitialize)(this.pbCurrent.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbTotal.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpFTPProgress)).EndInit();
			this.grpFTPProgress.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public UCFTPProgress()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Get/Set Title of group
		/// </summary>
		public string Title
		{
			get { return this.grpFTPProgress.Text; }
			set { this.grpFTPProgress.Text = value; }
		}

		/// <summary>
		/// Returns a time span as "Hours:Minutes:Seconds"
		/// </summary>
		/// <param name="timeSpan"></param>
		/// <returns></returns>
		string ToMMSString(TimeSpan timeSpan)
		{
			// Days are dropped: 1 day 2:03:04 shows as 02:03:04.
			return string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes,timeSpan.Seconds);
		}

		/// <summary>
		/// Update control by Task progress
		/// </summary>
		/// <param name="ftpTaskProgress"></param>
		public void UpdateProgress(FTPTaskProgress ftpTaskProgress)
		{
			bool active = ftpTaskProgress.Active;

			// The red dot is visible exactly while the task is active.
			if (this.lblTransfer.Visible != active)
				this.lblTransfer.Visible = active;

			// Refreshes while active, plus exactly one update when it turns inactive, so the last
			// figures stay on screen.
			if (!_inActive || active)
			{
				// For example, a CurrentCount of 3 and a TotalCount of 10 make the text start
				// "Total: 3 of 10".
				string totalText = string.Format("Total: {0:d} of {1:d}  •  {2:d} / {3:d} KB ({4:d} KB/s)  •  {5:s}",
					ftpTaskProgress.CurrentCount,
					ftpTaskProgress.TotalCount,
					ByteCalculator.KB(ftpTaskProgress.TotalProgress.BytesTransfered),
					ByteCalculator.KB(ftpTaskProgress.TotalProgress.BytesTotal),
					ByteCalculator.KB(ftpTaskProgress.TotalProgress.BytesPerSecond),
					ToMMSString(ftpTaskProgress.TotalProgress.RemainingTime));

				string currentText = string.Format("Current: {0:d} / {1:d} KB ({2:d} KB/s) • {3:s}",
					ByteCalculator.KB(ftpTaskProgress.CurrentProgress.BytesTransfered),
					ByteCalculator.KB(ftpTaskProgress.CurrentProgress.BytesTotal),
					ByteCalculator.KB(ftpTaskProgress.CurrentProgress.BytesPerSecond),
					ToMMSString(ftpTaskProgress.CurrentProgress.RemainingTime));


				string filenameText = string.Format("Filename: \"{0:s}\"",
					ftpTaskProgress.CurrentFilename);

				// The cast truncates, e.g. 99.9 percent shows as 99.
				int totalProgress = (int)ftpTaskProgress.TotalProgress.PercentComplete;
				int currentProgress = (int)ftpTaskProgress.CurrentProgress.PercentComplete;


				InternalUpdate(
					totalText,
					totalProgress,
					currentText,
					currentProgress,
					filenameText);

				// After an active call the flag is false; the first inactive call sets it true and
				// blocks later inactive calls until the task becomes active again.
				_inActive = !active;
			}
		}

		private void InternalUpdate(string textTotal,int progressTotal,string textCurrent,int progressCurrent,string textFilename)
		{
			// Assigns only changed values, so repeated identical updates leave the controls
			// untouched.
			if (this.lblTotal.Text != textTotal)
				this.lblTotal.Text = textTotal;

			if (this.lblCurrent.Text != textCurrent)
				this.lblCurrent.Text = textCurrent;

			if (this.lblFilename.Text != textFilename)
				this.lblFilename.Text = textFilename;

			// The bar takes the truncated percentage, so 42.7 percent sets Position to 42.
			if (this.pbTotal.Position != progressTotal)
				this.pbTotal.Position = progressTotal;

			if (this.pbCurrent.Position != progressCurrent)
				this.pbCurrent.Position = progressCurrent;
		}
	}
}
