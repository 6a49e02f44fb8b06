/*
 * Wraps one process-wide client that owns a single FTPScheduler, loads its configuration, starts
 * and stops it, and checks its health. LoadConfig stops a running scheduler, fetches the remote
 * configuration, checks that the local root exists and then hands the configuration to the
 * scheduler. Start toggles the scheduler, and Transfer starts a transfer only while it runs.
 * SelfCheck combines memory, channel activity and free disk checks, and each failed check logs a
 * warning.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DRADAVO.Client.Properties;

namespace DRADAVO.Client.Application
{
	/// <summary>
	/// This singleton-class is responsible for handling everything related to this DRADAVO Client instance
	/// </summary>
	public class TORTEBEXClient
	{
		static private readonly TORTEBEXClient _currentClient;
		/// <summary>
		/// The static constructor creates the one instance before Current is first read.
		/// </summary>
		static TORTEBEXClient()
		{
			_currentClient = new TORTEBEXClient();
		}
		/// <summary>
		/// This static property is the singleton instance os the program-wide TORTEBEXClient (singleton)
		/// </summary>
		static public TORTEBEXClient Current
		{
			get { return _currentClient; }
		}

		private FTPScheduler _ftpScheduler = new FTPScheduler();

		public FTPScheduler FTPScheduler { get { return _ftpScheduler; } }

		public string ClientName { get { return Config.Current.DRADAVO_Login + "@" + DRADAVO.Client.Properties.Settings.Default.DRADAVO_FTP_Host; } }

		public bool LoadConfig()
		{
			// A running scheduler is stopped first, so it stays stopped when the load fails and
			// false is returned.
			if (FTPScheduler.IsStarted)
				FTPScheduler.Stop();
			try
			{
				Logger.LogVerbose("Loading remote configuration...");
				Logger.LogVerbose("Memory usage (working set): {0} KB", Environment.WorkingSet / 1024L);
				
				var cfg = Config.Current.LoadRemoteConfig();
				// A null result is treated as missing credentials.
				if (cfg == null)
				{
					MessageBox.Show("Username/Password is not defined - please enter setup...");
					return false;
				}

				if (!Directory.Exists(cfg.LocalRoot))
				{
					MessageBox.Show("Local root directory is not defined - please enter setup...");
					return false;
				}

				Logger.LogVerbose("Local root: " + cfg.LocalRoot);

				FTPScheduler.LoadConfig(cfg);
			}
			catch (Exception exn)
			{
				Logger.LogCritical(exn.ToString());
				return false;
			}
			Logger.LogInformation("Configuration loaded");

			return true;
		}

		/// <summary>
		/// Acts as a toggle: calling it while the scheduler runs stops it.
		/// </summary>
		public void Start()
		{
			if (FTPScheduler.IsStarted)
				FTPScheduler.Stop();
			else
				FTPScheduler.Start();
		}

		public void Stop()
		{
			FTPScheduler.Stop();
		}

		public void Transfer()
		{
			if (FTPScheduler.IsStarted)
				FTPScheduler.StartTransfer();
		}

		private bool MemoryCheck()
		{
			// Working set in bytes divided twice by 1024 gives whole megabytes, e.g. 314,572,800
			// bytes gives 300.
			long mb = Environment.WorkingSet / 1024L / 1024L;
			int high = Settings.Default.DEBUG_Memory_HighMarkMB;
			if(mb > high)
			{
				Logger.LogWarning("Possibly high memory usage - current usage: {0}MB", mb);
				return false;
			}
			return true;
		}

		private bool ConnectionCheck()
		{
			foreach (FTPChannel channel in FTPScheduler.Channels)
			{
				// A channel whose LastActive is more than an hour ago fails the check, and the
				// loop returns at the first such channel.
				if(channel.LastActive.AddHours(1)<DateTime.Now)
				{
					Logger.LogWarning("At least one channel has not been updated for an hour: {0}", channel.ChannelConfig.Name);
					return false;
				}
			}
			return true;
		}

		private bool DiskCheck()
		{
			// Free space on the drive of the scheduler's local root, in whole megabytes.
			long mb = (new DriveInfo(FTPScheduler.Config.LocalRoot)).TotalFreeSpace / 1024L / 1024L;
			int low = Settings.Default.DEBUG_Disk_LowMarkMB;
			if (mb < low)
			{
				Logger.LogWarning("Low disk space - current space: {0}MB", mb);
				return false;
			}
			return true;
		}

		public bool SelfCheck()
		{
			// The non-short-circuit &= runs all three checks, so each one logs its warning even
			// after an earlier check has failed.
			bool result = true;
			result &= MemoryCheck();
			result &= ConnectionCheck();
			result &= DiskCheck();
			return result;
		}
	}
}
