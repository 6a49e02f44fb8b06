/*
 * Collects a login, password and local root in a fixed-size dialog and applies them through
 * Config.Current and TORTEBEXClient.Current. OK and Copy old configuration each call a public
 * method that returns null on success or a message otherwise. Finish then either sets
 * DialogResult.OK, which closes the dialog, or shows the message and keeps the dialog open. The
 * password box always starts empty.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DRADAVO.Client.Application.Forms
{
	/// <summary>
	/// Login, password and local root. OK stores them once the service accepts the login, saves the
	/// local root into the service's configuration and reloads it.
	/// </summary>
	public class SetupForm : XtraForm
	{
		private TableLayoutPanel pnlFields;
		private TextBox txtLogin;
		private TextBox txtPassword;
		private TextBox txtLocalRoot;
		private FlowLayoutPanel pnlButtons;
		private Button btnOK;
		private Button btnCancel;
		private Button btnCopyOld;

		public SetupForm()
		{
			InitializeComponent();
			txtLogin.Text = Config.Current.DRADAVO_Login;
			FTPScheduler scheduler = TORTEBEXClient.Current.FTPScheduler;
			// The local root is filled in only when the scheduler reports a loaded configuration;
			// otherwise the box stays blank.
			if (scheduler.IsConfigLoaded)
				txtLocalRoot.Text = scheduler.Config.LocalRoot;
		}

		private void InitializeComponent()
		{
			this.pnlFields = new System.Windows.Forms.TableLayoutPanel();
			this.txtLogin = new System.Windows.Forms.TextBox();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.txtLocalRoot = new System.Windows.Forms.TextBox();
			this.pnlButtons = new System.Windows.Forms.FlowLayoutPanel();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnCopyOld = new System.Windows.Forms.Button();
			// 
			// pnlFields
			// 
			this.pnlFields.ColumnCount = 2;
			this.pnlFields.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
			this.pnlFields.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlFields.Controls.Add(new System.Windows.Forms.Label() { Text = "Login", AutoSize = true }, 0, 0);
			this.pnlFields.Controls.Add(this.txtLogin, 1, 0);
			this.pnlFields.Controls.Add(new System.Windows.Forms.Label() { Text = "Password", AutoSize = true }, 0, 1);
			this.pnlFields.Controls.Add(this.txtPassword, 1, 1);
			this.pnlFields.Controls.Add(new System.Windows.Forms.Label() { Text = "Local root", AutoSize = true }, 0, 2);
			this.pnlFields.Controls.Add(this.txtLocalRoot, 1, 2);
			this.pnlFields.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtLogin.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtPassword.UseSystemPasswordChar = true;
			this.txtLocalRoot.Dock = System.Windows.Forms.DockStyle.Fill;
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnCancel);
			this.pnlButtons.Controls.Add(this.btnOK);
			this.pnlButtons.Controls.Add(this.btnCopyOld);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.pnlButtons.Height = 34;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Text = "Cancel";
			this.btnCopyOld.AutoSize = true;
			this.btnCopyOld.Text = "Copy old configuration";
			this.btnCopyOld.Click += new System.EventHandler(this.btnCopyOld_Click);
			// 
			// SetupForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(420, 130);
			this.Controls.Add(this.pnlFields);
			this.Controls.Add(this.pnlButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "SetupForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Setup";
		}

		/// <summary>
		/// Returns null when the setup is stored, else why it was refused; a refused login stores
		/// nothing.
		/// </summary>
		public string Apply(string login, string password, string localRoot)
		{
			DRADAVO_SOAP.ClientConfig config = Config.Current.Load(login, password);
			if (config == null)
				return "Login failed - please check the login and password.";

			Config.Current.DRADAVO_Login = login;
			Config.Current.DRADAVO_Password = password;
			// The typed local root replaces the one in the returned configuration, and Save runs
			// before LoadConfig, so the reload comes after the new value is saved.
			config.LocalRoot = localRoot;
			Config.Current.Save(config);
			TORTEBEXClient.Current.LoadConfig();
			return null;
		}

		/// <summary>
		/// Copies the older local configuration onto the service's, saves and reloads it; returns
		/// null when done, else why not.
		/// </summary>
		public string CopyOldConfiguration()
		{
			// This uses the stored login, not the text boxes, so credentials typed but not yet
			// applied play no part here.
			DRADAVO_SOAP.ClientConfig config = Config.Current.LoadRemoteConfig();
			if (config == null)
				return "Login failed - please enter the login and password first.";

			Config.Current.CopyFromOldConfiguration(config);
			Config.Current.Save(config);
			TORTEBEXClient.Current.LoadConfig();
			return null;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			Finish(Apply(txtLogin.Text, txtPassword.Text, txtLocalRoot.Text));
		}

		private void btnCopyOld_Click(object sender, EventArgs e)
		{
			Finish(CopyOldConfiguration());
		}

		/// <summary>
		/// Closes with OK, or shows why not and stays open.
		/// </summary>
		private void Finish(string error)
		{
			if (error != null)
			{
				MessageBox.Show(this, error, Text);
				return;
			}
			// Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
			DialogResult = DialogResult.OK;
		}
	}
}
