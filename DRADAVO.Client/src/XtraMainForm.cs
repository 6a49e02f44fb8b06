/*
 * Hosts the client's main window and drives it from one 500 ms UI timer. OnLoad loads the
 * configuration, starts the scheduler when that succeeds, builds the channel panels and starts the
 * timer. Each tick refreshes the panels and the log, swaps the icon, relabels the Start button,
 * runs a transfer when the transfer task is due, and runs the self check when its task is due.
 * After setup, ShowChannels rebuilds the panels and the transfer task, and WndProc brings the
 * window forward when a second launch posts the registered message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DRADAVO.Client.Application;
using DRADAVO.Client.Application.Forms;
using DRADAVO.Client.Application.Helpers;
using DRADAVO.Client.graphics;
using DRADAVO.Client.UserControls;

namespace DRADAVO.Client
{
	/// <summary>
	/// The main window: a progress panel per channel, the live log, Start/Stop, Transfer now and
	/// Setup. A UI timer updates the panels and the log, turns the busy icon while transferring and
	/// starts the periodic transfer.
	/// </summary>
	public class XtraMainForm : XtraForm
	{
		/// <summary>
		/// The message a second launch posts (SingleProgramInstance.RaiseOtherProcess); user32
		/// exists on Windows only.
		/// </summary>
		private static readonly uint _raiseMessage = Environment.OSVersion.Platform == PlatformID.Win32NT ? SingleInstance.User32.RegisterWindowMessage("DRADAVO.Client") : 0;

		private FlowLayoutPanel pnlButtons;
		private Button btnStart;
		private Button btnTransfer;
		private Button btnSetup;
		private Panel pnlChannels;
		private TextBox txtLog;
		private Timer timer;

		private RotatingIcon _rotatingIcon = new RotatingIcon();
		/// <summary>
		/// The form's own icon, kept at construction so the tick can restore it after the busy
		/// animation.
		/// </summary>
		private Icon _icon;
		/// <summary>
		/// Null while no configuration is loaded; ShowChannels recreates it with the scheduler's
		/// interval, and the tick runs no timed transfer while it is null.
		/// </summary>
		private TimerTask _transferTask;
		private TimerTask _selfCheckTask = new TimerTask(true) { Enabled = true };

		public XtraMainForm()
		{
			InitializeComponent();
			_icon = Icon;
		}

		private void InitializeComponent()
		{
			this.pnlButtons = new System.Windows.Forms.FlowLayoutPanel();
			this.btnStart = new System.Windows.Forms.Button();
			this.btnTransfer = new System.Windows.Forms.Button();
			this.btnSetup = new System.Windows.Forms.Button();
			this.pnlChannels = new System.Windows.Forms.Panel();
			this.txtLog = new System.Windows.Forms.TextBox();
			this.timer = new System.Windows.Forms.Timer();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnStart);
			this.pnlButtons.Controls.Add(this.btnTransfer);
			this.pnlButtons.Controls.Add(this.btnSetup);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlButtons.Height = 34;
			this.btnStart.Text = "Start";
			this.btnStart.Width = 100;
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			this.btnTransfer.Text = "Transfer now";
			this.btnTransfer.Width = 100;
			this.btnTransfer.Click += new System.EventHandler(this.btnTransfer_Click);
			this.btnSetup.Text = "Setup";
			this.btnSetup.Width = 100;
			this.btnSetup.Click += new System.EventHandler(this.btnSetup_Click);
			// 
			// pnlChannels
			// 
			this.pnlChannels.AutoSize = true;
			this.pnlChannels.Dock = System.Windows.Forms.DockStyle.Top;
			// 
			// txtLog
			// 
			this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtLog.Multiline = true;
			this.txtLog.ReadOnly = true;
			this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtLog.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8F);
			// 
			// timer
			// 
			this.timer.Interval = 500;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// XtraMainForm
			// 
			this.ClientSize = new System.Drawing.Size(900, 500);
			this.Controls.Add(this.txtLog);
			this.Controls.Add(this.pnlChannels);
			this.Controls.Add(this.pnlButtons);
			this.Name = "XtraMainForm";
		}

		/// <summary>
		/// Loads the configuration and starts the scheduler when that succeeds.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (TORTEBEXClient.Current.LoadConfig())
				TORTEBEXClient.Current.FTPScheduler.Start();
			ShowChannels();
			timer.Start();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			timer.Stop();
			TORTEBEXClient.Current.Stop();
			base.OnFormClosing(e);
		}

		protected override void WndProc(ref Message m)
		{
			// The zero check keeps message 0 from raising the window when no message was
			// registered.
			if (_raiseMessage != 0 && m.Msg == _raiseMessage)
			{
				Show();
				WindowState = FormWindowState.Normal;
				Activate();
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// One progress panel per channel of the loaded configuration, and the transfer interval.
		/// </summary>
		private void ShowChannels()
		{
			Text = TORTEBEXClient.Current.ClientName;
			// Disposing a child removes it from Controls, so taking index 0 each time empties the
			// panel.
			while (pnlChannels.Controls.Count > 0)
				pnlChannels.Controls[0].Dispose();

			FTPScheduler scheduler = TORTEBEXClient.Current.FTPScheduler;
			_transferTask = null;
			if (!scheduler.IsConfigLoaded)
				return;

			foreach (FTPChannel channel in scheduler.Channels)
			{
				UCChannelProgress panel = new UCChannelProgress();
				panel.ftpChannel = channel;
				panel.Dock = DockStyle.Top;
				pnlChannels.Controls.Add(panel);
				// With Dock Top, bringing each new panel to the front docks it below the earlier
				// ones, so the panels appear in channel order.
				panel.BringToFront();
			}
			_transferTask = new TimerTask(scheduler.TransferIntervalMilliseconds, true);
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			FTPScheduler scheduler = TORTEBEXClient.Current.FTPScheduler;

			foreach (UCChannelProgress panel in pnlChannels.Controls)
				panel.UpdateProgress();

			// The text box is rewritten only when the trailing log reports a change, then scrolled
			// to its last line.
			if (Logger.Trailing.Changed)
			{
				txtLog.Text = Logger.Trailing.GetText();
				txtLog.SelectionStart = txtLog.TextLength;
				txtLog.ScrollToCaret();
			}

			if (scheduler.IsTransfering)
				Icon = _rotatingIcon.Next;
			else if (Icon != _icon)
				Icon = _icon;

			btnStart.Text = scheduler.IsStarted ? "Stop" : "Start";

			if (_transferTask != null && _transferTask.Execute())
				TORTEBEXClient.Current.Transfer();

			if (scheduler.IsConfigLoaded && _selfCheckTask.Execute())
				RunSelfCheck();
		}

		/// <summary>
		/// When the self check fails and mail reporting is on, mails the recent log lines to the
		/// configuration's recipients; a mail that cannot be sent is logged.
		/// </summary>
		public void RunSelfCheck()
		{
			DRADAVO_SOAP.ClientConfig config = TORTEBEXClient.Current.FTPScheduler.Config;
			// SelfCheck is called before the mail setting is tested, so it runs on every due check
			// even when reporting is off.
			if (TORTEBEXClient.Current.SelfCheck() || !config.EnableMailReporting)
				return;

			string client = TORTEBEXClient.Current.ClientName;
			try
			{
				SmtpMail.SendMail(config.SMTPServer, client, config.MailRecipients, "DRADAVO Client " + client + " failed its self check", Logger.Trailing.GetText());
				Logger.LogInformation("Self check report sent to {0}", config.MailRecipients);
			}
			catch (Exception ex)
			{
				Logger.LogError("Unable to send the self check report: {0}", ex.Message);
			}
		}

		private void btnStart_Click(object sender, EventArgs e)
		{
			TORTEBEXClient.Current.Start();
		}

		private void btnTransfer_Click(object sender, EventArgs e)
		{
			TORTEBEXClient.Current.Transfer();
		}

		private void btnSetup_Click(object sender, EventArgs e)
		{
			using (SetupForm setup = new SetupForm())
			{
				// A cancelled dialog leaves the current panels and transfer task as they are.
				if (setup.ShowDialog(this) == DialogResult.OK)
					ShowChannels();
			}
		}
	}
}
