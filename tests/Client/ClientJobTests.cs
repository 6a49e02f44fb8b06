/*
 * Runs the client's jobs through TORTEBEXClient.Current against an FTP server whose files lie
 * under FtpServer.Root and the SOAP service, with every test starting from a fresh setup. The
 * constructor removes folders the client made earlier, then applies the setup with FtpServer's
 * login and LocalRoot. Dispose stops the client, resets the three settings the tests change,
 * removes the made folders again and writes back the registry login values read when the class was
 * first used. Tests that start transfers wait for the client's background work by polling with
 * WaitFor, since the client gives no completion signal to wait on.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DRADAVO.Client;
using DRADAVO.Client.Application;
using DRADAVO.Client.Application.Forms;
using DRADAVO.Client.Properties;
using DRADAVO.Client.UserControls;
using Microsoft.Win32;
using Xunit;

namespace DRADAVO.Tests.Client
{
	/// <summary>
	/// The program's jobs through TORTEBEXClient, against proftpd and the web service stand-in
	/// with the demo account; one collection, since the client is one per process.
	/// </summary>
	[Collection("Client")]
	public class ClientJobTests : IDisposable
	{
		/// <summary>
		/// Run is the folder holding FtpServer.Root; the client's folders and mail.log are looked
		/// for beside it.
		/// </summary>
		static readonly string Run = Path.GetDirectoryName(FtpServer.Root);
		static readonly string LocalRoot = Path.Combine(Run, "client", "root");
		static readonly string Channel = Path.Combine(LocalRoot, "demo1");
		/// <summary>
		/// The same channel as seen on the FTP server's disk under account demo; its tx and rx
		/// subfolders are checked directly instead of over FTP.
		/// </summary>
		static readonly string Remote = Path.Combine(FtpServer.Root, "demo", "demo1");
		const string LocalSetup = @"SOFTWARE\norlaza.net\localsetup";
		static readonly string[] LoginValues = { "Login", "Password" };
		/// <summary>
		/// Read once when the type is first used, before any test's setup writes these values, so
		/// Dispose can put back what the machine had; null stands for a value that was absent.
		/// </summary>
		static readonly object[] StoredLogin = LoginValues.Select(name => Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + LocalSetup, name, null)).ToArray();

		TORTEBEXClient Client { get { return TORTEBEXClient.Current; } }

		public ClientJobTests()
		{
			RemoveMadeFiles();
			using (var setup = new SetupForm())
				Assert.Null(setup.Apply(FtpServer.Login, FtpServer.Password, LocalRoot));
		}

		public void Dispose()
		{
			Client.Stop();
			Settings.Default["DRADAVO_FTP_Compression"] = false;
			Settings.Default["DEBUG_Memory_HighMarkMB"] = 500;
			Settings.Default["DEBUG_Disk_LowMarkMB"] = 100;
			RemoveMadeFiles();
			// CreateSubKey opens or creates the key, so restoring also works after a test has
			// deleted the whole LocalSetup tree.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(LocalSetup))
				for (int i = 0; i < LoginValues.Length; i++)
					if (StoredLogin[i] == null) key.DeleteValue(LoginValues[i], false); else key.SetValue(LoginValues[i], StoredLogin[i]);
		}

		/// <summary>
		/// The channel's folders and the channel's local send and receive folders, which the
		/// client makes.
		/// </summary>
		static void RemoveMadeFiles()
		{
			// Deleting recursively also clears whatever a failed test left, so each test sees the
			// client build these folders afresh.
			foreach (string folder in new[] { Channel, Path.Combine(Run, "client", "outbox"), Path.Combine(Run, "client", "inbox") })
				if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}

		static void WaitFor(Func<bool> condition)
		{
			// Polls up to 200 times at 100 ms, about 20 seconds, then checks once more so that a
			// condition that comes true on the last wait still passes and a timeout fails the
			// test.
			for (int i = 0; i < 200 && !condition(); i++)
				Thread.Sleep(100);
			Assert.True(condition());
		}

		[Fact]
		public void SetupRefusesAWrongLoginAndStoresNothing()
		{
			using (var setup = new SetupForm())
				Assert.NotNull(setup.Apply(FtpServer.Login, "wrong", "/nowhere"));
			// The refused Apply leaves the constructor's successful setup in place: the login, the
			// stored password and the remote configuration's LocalRoot are all still those applied
			// before.
			Assert.Equal(FtpServer.Login, Config.Current.DRADAVO_Login);
			byte[] stored = Assert.IsType<byte[]>(Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + LocalSetup, "Password", null));
			// Only shows that the stored bytes, read as UTF-8, do not contain the password as
			// plain text.
			Assert.DoesNotContain(FtpServer.Password, Encoding.UTF8.GetString(stored));
			Assert.Equal(LocalRoot, Config.Current.LoadRemoteConfig().LocalRoot);
		}

		[Fact]
		public void LoadedConfigurationBuildsTheChannelAndItsFolders()
		{
			FTPChannel channel = Assert.Single(Client.FTPScheduler.Channels);
			Assert.Equal("demo1", channel.ChannelConfig.Alias);
			foreach (string folder in new[] { "Send", "Recieve", "Backup" })
				Assert.True(Directory.Exists(Path.Combine(Channel, folder)));
			Assert.Equal(60000, Client.FTPScheduler.TransferIntervalMilliseconds);
			Assert.Equal("demo@localhost", Client.ClientName);

			// Reads the private _cl_service field; pointing its Url at port 1, where nothing is
			// expected to listen, makes LoadConfig return false, and the finally block restores
			// the Url so later tests reach the service.
			var service = (System.Web.Services.Protocols.SoapHttpClientProtocol)typeof(Config).GetField("_cl_service", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Config.Current);
			string url = service.Url;
			service.Url = "http://localhost:1/";
			try { Assert.False(Client.LoadConfig()); }
			finally { service.Url = url; }
		}

		[Fact]
		public void StartToggles()
		{
			Client.Start();
			Assert.True(Client.FTPScheduler.IsStarted);
			// A second Start on a running scheduler stops it instead of starting again.
			Client.Start();
			Assert.False(Client.FTPScheduler.IsStarted);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void SendUploadsMatchingFilesAndDeletesThem(bool compression)
		{
			Settings.Default["DRADAVO_FTP_Compression"] = compression;
			// Splitting on the message gives one piece more than it has occurrences, so a log with
			// two of them splits into three pieces and counts 2.
			Func<int> modeZ = () => Logger.Trailing.GetText().Split(new[] { "ModeZ Compression Enabled" }, StringSplitOptions.None).Length - 1;
			int before = modeZ();
			// bool.ToString gives False or True, so the two theory cases use different file names
			// such as photoFalse.jpg.
			string name = "photo" + compression + ".jpg";
			File.WriteAllBytes(Path.Combine(Channel, "Send", name), new byte[70000]);
			File.WriteAllBytes(Path.Combine(Channel, "Send", "empty" + name), new byte[0]);
			// Expected to stay, so the channel's file patterns must not match .doc files.
			File.WriteAllText(Path.Combine(Channel, "Send", "letter.doc"), "stays");
			Client.Start();
			Client.Transfer();
			// Waiting also for the transfer to finish gives the client time to delete the sent
			// files before the checks below.
			WaitFor(() => File.Exists(Path.Combine(Remote, "tx", name)) && File.Exists(Path.Combine(Remote, "tx", "empty" + name)) && !Client.FTPScheduler.IsTransfering);
			Assert.Equal(70000, new FileInfo(Path.Combine(Remote, "tx", name)).Length);
			Assert.Equal(0, new FileInfo(Path.Combine(Remote, "tx", "empty" + name)).Length);
			Assert.False(File.Exists(Path.Combine(Channel, "Send", name)) || File.Exists(Path.Combine(Channel, "Send", "empty" + name)));
			Assert.True(File.Exists(Path.Combine(Channel, "Send", "letter.doc")));
			// With compression on the log must gain the ModeZ message; with it off the count must
			// stay as before.
			Assert.Equal(compression, modeZ() > before);
			// The remote files are deleted here because RemoveMadeFiles clears only local folders.
			File.Delete(Path.Combine(Remote, "tx", name));
			File.Delete(Path.Combine(Remote, "tx", "empty" + name));
		}

		[Fact]
		public void ReceiveDownloadsToRecieveAndBackupAndDeletesRemotely()
		{
			FtpServer.Put("/demo/demo1/rx/orders.txt", new byte[5000]);
			Client.Start();
			Client.Transfer();
			// Backup is waited on because its copy stays, while the copy in Recieve may already be
			// moved on.
			WaitFor(() => File.Exists(Path.Combine(Channel, "Backup", "orders.txt")) && !Client.FTPScheduler.IsTransfering);
			Assert.False(File.Exists(Path.Combine(Remote, "rx", "orders.txt")));
			// the file mover may already have taken it on from Recieve to LocalReceive
			Assert.True(File.Exists(Path.Combine(Channel, "Recieve", "orders.txt")) || File.Exists(Path.Combine(Run, "client", "inbox", "orders.txt")));
		}

		[Fact]
		public void TransferDoesNothingWhileStopped()
		{
			File.WriteAllText(Path.Combine(Channel, "Send", "waiting.txt"), "x");
			Client.Transfer();
			// There is no event to wait on, so a fixed half second; the file still being there
			// shows nothing was sent while stopped.
			Thread.Sleep(500);
			Assert.True(File.Exists(Path.Combine(Channel, "Send", "waiting.txt")));
			File.Delete(Path.Combine(Channel, "Send", "waiting.txt"));
		}

		[Fact]
		public void MainWindowShowsAPanelPerChannelAndStopsOnClose()
		{
			using (var form = new XtraMainForm())
			{
				form.Show();
				// The window's title is the client name, and showing the window starts the
				// scheduler.
				Assert.Equal("demo@localhost", form.Text);
				Assert.True(Client.FTPScheduler.IsStarted);
				// One UCChannelProgress anywhere in the control tree for the single channel.
				Assert.Single(Descendants(form).OfType<UCChannelProgress>());
				form.Close();
			}
			Assert.False(Client.FTPScheduler.IsStarted);
		}

		[Fact]
		public void SelfCheckFailsOnEachFailingCheck()
		{
			Assert.True(Client.SelfCheck());
			// A high mark of -1 MB makes the memory check fail; each setting is put back before
			// the next is changed, so every assertion has only one failing check.
			Settings.Default["DEBUG_Memory_HighMarkMB"] = -1;
			Assert.False(Client.SelfCheck());
			Settings.Default["DEBUG_Memory_HighMarkMB"] = 500;
			Settings.Default["DEBUG_Disk_LowMarkMB"] = int.MaxValue;
			Assert.False(Client.SelfCheck());
			Settings.Default["DEBUG_Disk_LowMarkMB"] = 100;
			// Both the tx and the rx progress of the channel are set two hours back, past the hour
			// after which a channel counts as not updated.
			Client.FTPScheduler.Channels[0].TaskProgressTx.LastActive = Client.FTPScheduler.Channels[0].TaskProgressRx.LastActive = DateTime.Now.AddHours(-2);
			Assert.False(Client.SelfCheck());
			string log = Logger.Trailing.GetText();
			foreach (string warning in new[] { "Possibly high memory usage", "Low disk space", "has not been updated for an hour: Demo channel" })
				Assert.Contains(warning, log);
		}

		[Fact]
		public void AFailedSelfCheckIsMailedWhenReportingIsOn()
		{
			string mails = Path.Combine(Run, "mail.log");
			// Counts occurrences in mail.log the same way modeZ counts log messages.
			Func<int> count = () => File.ReadAllText(mails).Split(new[] { "failed its self check" }, StringSplitOptions.None).Length - 1;
			int before = count();
			Settings.Default["DEBUG_Memory_HighMarkMB"] = -1;
			using (var form = new XtraMainForm())
			{
				form.RunSelfCheck();
				Thread.Sleep(500);
				// With mail reporting off, a failed check sends nothing within half a second.
				Assert.Equal(before, count());
				Client.FTPScheduler.Config.EnableMailReporting = true;
				form.RunSelfCheck();
				WaitFor(() => count() == before + 1);
				Assert.Contains("To: admin@localhost", File.ReadAllText(mails));
				// A host name under .invalid does not resolve, so sending fails; the failure is
				// expected to be logged rather than thrown.
				Client.FTPScheduler.Config.SMTPServer = "nowhere.invalid";
				form.RunSelfCheck();
				Assert.Contains("Unable to send the self check report", Logger.Trailing.GetText());
			}
		}

		[Fact]
		public void CopyFromOldConfigurationMapsChannelsByAlias()
		{
			var old = new DRADAVO.Client.ClientConfig { AccountName = FtpServer.Login, AccountPassword = FtpServer.Password, LocalPath = "/old/root", TCPTimeOut = 7, TransferIntervalIdleMin = 3, EnableMailReporting = true, SMTPServer = "smtp.old", MailRecipients = "ops@old" };
			old.ChannelConfigs = new[] { new DRADAVO.Client.ChannelConfig { Name = "a", LocalSend = "/old/out", LocalReceive = "/old/in", Patterns = "*.pdf\n*.xml" } };
			// Puts the old configuration into the private _oldClientConfig field, where
			// CopyFromOldConfiguration reads it.
			typeof(Config).GetField("_oldClientConfig", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Config.Current, old);

			var a = new DRADAVO.Client.DRADAVO_SOAP.ChannelConfig { Alias = "a", LocalSend = "/new/out" };
			var b = new DRADAVO.Client.DRADAVO_SOAP.ChannelConfig { Alias = "b", LocalSend = "/new/b", FilePatterns = new[] { "*.jpg" } };
			var config = new DRADAVO.Client.DRADAVO_SOAP.ClientConfig { LocalRoot = "/new/root", Channels = new[] { a, b } };
			// Expected: LocalRoot, the timeout and interval and the mail settings come from the
			// old configuration; channel a matches old channel Name a by Alias and takes its local
			// folders and its patterns split at the newline; b has no old match and keeps its own
			// values.
			Config.Current.CopyFromOldConfiguration(config);

			Assert.Equal("/old/root", config.LocalRoot);
			Assert.Equal(new object[] { 7, 3, true, "smtp.old", "ops@old" }, new object[] { config.TCPTimeOut, config.TransferIntervalIdleMin, config.EnableMailReporting, config.SMTPServer, config.MailRecipients });
			Assert.Equal(new[] { "/old/out", "/old/in" }, new[] { a.LocalSend, a.LocalReceive });
			Assert.Equal(new[] { "*.pdf", "*.xml" }, a.FilePatterns);
			Assert.Equal("/new/b", b.LocalSend);
			Assert.Equal(new[] { "*.jpg" }, b.FilePatterns);

			// with no login stored on this machine, the old configuration's account signs in
			Registry.LocalMachine.DeleteSubKeyTree(LocalSetup);
			Assert.Equal(FtpServer.Login, Config.Current.DRADAVO_Login);
			Assert.NotNull(Config.Current.LoadRemoteConfig());
		}

		/// <summary>
		/// Depth first: each child comes before its own children, then the next sibling.
		/// </summary>
		static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
		{
			foreach (Control child in control.Controls)
			{
				yield return child;
				foreach (Control grandchild in Descendants(child))
					yield return grandchild;
			}
		}
	}
}
