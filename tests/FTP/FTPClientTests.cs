/*
 * Runs FTPClient against a live server given by FtpServer, whose Root is a local folder holding
 * the server's files, so tests check the server side by reading the disk. CommandLog collects the
 * dialogue, with sent commands prefixed ">>" and replies "<<", and calls OnLine for each line.
 * Transfers are checked byte for byte, including resumed uploads and downloads and MODE Z
 * compression. Error handling and the filename and progress helpers follow.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using DRADAVO.FTP.Client;
using DRADAVO.FTP.Helpers;
using DRADAVO.FTP.Properties;
using Xunit;

namespace DRADAVO.Tests.FTP
{
	public class FTPClientTests
	{
		static byte[] Data(int size)
		{
			// Seeding with the size makes the same size give the same bytes, which the check on
			// the smaller upload relies on.
			var random = new Random(size);
			byte[] data = new byte[size];
			random.NextBytes(data);
			return data;
		}

		/// <summary>
		/// Connects, logs in and, when asked, switches to MODE Z and checks that it took effect.
		/// </summary>
		static FTPClient LoggedIn(CommandLog log, bool modeZ = false)
		{
			var client = new FTPClient(log);
			client.Connect(FtpServer.Host);
			client.CmdLogin(FtpServer.Login, FtpServer.Password);
			if (modeZ)
			{
				client.CmdModeZ();
				Assert.True(client.IsModeZ);
			}
			return client;
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void Test1RoundTripLeavesNothingBehind(bool compression)
		{
			using (var dir = new TempDir())
			{
				string name = "roundtrip" + compression + ".bin";
				byte[] data = Data(300000);
				File.WriteAllBytes(Path.Combine(dir.Path, name), data);
				string remote = Path.Combine(FtpServer.Root, name + ".tmp");
				byte[] landed = null;
				// The remote .tmp copy is read when the DELE command goes out, the last moment it
				// still exists.
				var log = new CommandLog { OnLine = line => { if (line.StartsWith(">>DELE")) landed = File.ReadAllBytes(remote); } };

				string cwd = Environment.CurrentDirectory;
				// Test1 takes a bare file name, so the current directory is switched to the
				// temporary folder and restored in finally.
				Environment.CurrentDirectory = dir.Path;
				try
				{
					new FTPTest(log).Test1(FtpServer.Host, FtpServer.Login, FtpServer.Password, compression, name);
				}
				finally
				{
					Environment.CurrentDirectory = cwd;
				}

				Assert.Equal(data, landed);
				// The "200 OK" reply shows up only in the compressed run.
				Assert.Equal(compression, log.Lines.Contains("<<200 OK"));
				Assert.False(File.Exists(remote));
				Assert.False(File.Exists(Path.Combine(dir.Path, name + ".tmp")));
			}
		}

		[Fact]
		public void UploadAndDownloadResumeAsTheSettingsSay()
		{
			using (var dir = new TempDir())
			{
				string name = "resume.bin";
				File.Delete(Path.Combine(FtpServer.Root, name));	// what a failed run left behind
				byte[] data = Data(100000);
				string full = Path.Combine(dir.Path, "full.bin");
				File.WriteAllBytes(full, data);
				string part = Path.Combine(dir.Path, "part.bin");
				File.WriteAllBytes(part, data.Take(60000).ToArray());

				var log = new CommandLog();
				FTPClient client = LoggedIn(log);
				try
				{
					// The first upload puts 60000 bytes on the server.
					client.CmdUpload(part, name, new FTPProgress());
					var progress = new FTPProgress();
					client.CmdUpload(full, name, progress);
					// The second upload resumes, backing off by the send-resume setting: a setting
					// of 4 KB would give REST 55904.
					Assert.Contains(">>REST " + (60000 - Settings.Default.Data_SendResume_KB * 1024), log.Lines);
					Assert.Equal(data, File.ReadAllBytes(Path.Combine(FtpServer.Root, name)));
					Assert.Equal(100, progress.PercentComplete);

					client.CmdDownload(name, part, new FTPProgress());
					// Downloading into the 60000-byte local part resumes the same way, backed off
					// by the receive setting.
					Assert.Contains(">>REST " + (60000 - Settings.Default.Data_RecieveResume_KB * 1024), log.Lines);
					Assert.Equal(data, File.ReadAllBytes(part));

					// a larger file on the other side is no part of this one: the transfer starts over
					string small = Path.Combine(dir.Path, "small.bin");
					File.WriteAllBytes(small, Data(50000));
					// The server holds 100000 bytes against this 50000-byte file, and the download
					// below puts 50000 server bytes against a 100000-byte local file.
					client.CmdUpload(small, name, new FTPProgress());
					Assert.Equal(Data(50000), File.ReadAllBytes(Path.Combine(FtpServer.Root, name)));
					client.CmdDownload(name, full, new FTPProgress());
					Assert.Equal(Data(50000), File.ReadAllBytes(full));
					client.CmdDelete(name);
				}
				finally
				{
					client.Disconnect();
				}
			}
		}

		[Fact]
		public void EnhancedListingHasFilesWithSizesAndNoFolders()
		{
			FtpServer.Put("/listing/a.txt", new byte[123]);
			FtpServer.Put("/listing/sub/b.txt", new byte[1]);
			FTPClient client = LoggedIn(new CommandLog());
			try
			{
				client.CmdCurrentDirectory("/listing/");
				// Enhanced mode lists only files, with their sizes: a.txt at 123 bytes, and no
				// sub.
				FTPFile[] files = client.CmdDir("", FTPClient.DirMode.enhanced);
				Assert.Equal("a.txt", Assert.Single(files).Filename);
				Assert.Equal(123, files[0].Size);
				// Simple mode lists names only, folders included.
				Assert.Equal(new[] { "a.txt", "sub" }, client.CmdDir("", FTPClient.DirMode.simple).Select(f => f.Filename).OrderBy(n => n).ToArray());
				Assert.Equal(123, client.CmdSize("a.txt"));
				client.CmdQuit();
			}
			finally
			{
				client.Disconnect();
				// The listing folder is removed through the server's local root whether the test
				// passes or fails.
				Directory.Delete(Path.Combine(FtpServer.Root, "listing"), true);
			}
		}

		[Fact]
		public void ErrorsRaiseFtpClientExceptionAndTheClientCanConnectAgain()
		{
			// A null log is accepted.
			var client = new FTPClient(null);
			client.Connect(FtpServer.Host);
			Assert.Throws<FtpClientException>(() => client.CmdLogin(FtpServer.Login, "wrong"));
			// A failed login leaves IsLoggedIn false; after Disconnect, the same object connects
			// and logs in again below.
			Assert.False(client.IsLoggedIn);
			client.Disconnect();

			using (var dir = new TempDir())
			{
				client.Connect(FtpServer.Host);
				client.CmdLogin(FtpServer.Login, FtpServer.Password);
				Assert.Throws<FtpClientException>(() => client.CmdDownload("missing.bin", Path.Combine(dir.Path, "m"), new FTPProgress()));
				Assert.Throws<FtpClientException>(() => client.CmdDelete("missing.bin"));
				// A path holding CR LF is refused rather than sent.
				Assert.Throws<FtpClientException>(() => client.CmdCurrentDirectory("x\r\nDELE y"));
				// A missing local file is also reported as FtpClientException.
				Assert.Throws<FtpClientException>(() => client.CmdUpload(Path.Combine(dir.Path, "none"), "n", new FTPProgress()));
				client.Disconnect();
			}
			// With no connection left, even QUIT raises FtpClientException.
			Assert.Throws<FtpClientException>(() => client.CmdQuit());
		}

		[Fact]
		public void ABlankReplyLineIsReadAndAClosedConnectionRaisesFtpClientException()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var client = new FTPClient(null);
			// Sets the private _port field so that Connect reaches this test's listener on its
			// random port.
			typeof(FTPClient).GetField("_port", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, ((IPEndPoint)listener.LocalEndpoint).Port);
			var server = System.Threading.Tasks.Task.Run(() =>
			{
				using (TcpClient connection = listener.AcceptTcpClient())
				{
					byte[] greeting = System.Text.Encoding.ASCII.GetBytes("220-Welcome\r\n\r\n220 Ready\r\n");
					connection.GetStream().Write(greeting, 0, greeting.Length);
					// The fake server reads one command and then closes, so the client's command
					// finds the connection gone.
					new StreamReader(connection.GetStream()).ReadLine();
				}
			});
			try
			{
				client.Connect("localhost");
				Assert.Throws<FtpClientException>(() => client.CmdCurrentDirectory("/"));
			}
			finally
			{
				client.Disconnect();
				listener.Stop();
			}
		}
	}

	public class FTPHelperTests
	{
		[Fact]
		public void SafeNamesRoundTrip()
		{
			// Non-ASCII characters and the backslash become % followed by four hex digits of the
			// UTF-16 code: ü is %00FC and \ is %005C.
			string name = "Grüße\\日本.txt";
			string safe = FTPFilename.ToSafe(name);
			Assert.Equal("Gr%00FC%00DFe%005C%65E5%672C.txt", safe);
			Assert.Equal(name, FTPFilename.FromSafe(safe));
			// Lower-case hex is not decoded, so this text is left as it is.
			Assert.Equal("%00fc", FTPFilename.FromSafe("%00fc"));
		}

		[Fact]
		public void ProgressPercentCompletionAndRemainingTime()
		{
			var progress = new FTPProgress();
			Assert.Equal(0, progress.PercentComplete);
			progress.Start(0, 1000);
			progress.Progress(250, 1000);
			// 250 of 1000 is 25 %.
			Assert.Equal(25, progress.PercentComplete);
			progress.Progress(1500, 1000);
			// Progress past the total is capped at 100.
			Assert.Equal(100, progress.PercentComplete);
			progress.Progress(10, 1000);
			progress.Complete(10);
			// After Complete, the bytes transferred equal the 1000 total, though the last progress
			// reported only 10.
			Assert.Equal(1000, progress.BytesTransfered);
			// A progress that was never started estimates zero time.
			Assert.Equal(TimeSpan.Zero, new FTPProgress().EstimatedTime);
			Assert.True(progress.RemainingTime <= progress.EstimatedTime);
		}
	}
}
