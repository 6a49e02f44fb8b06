using System;
using System.Collections.Generic;
using System.IO;
using DRADAVO.FTP.Client;

namespace DRADAVO.Tests
{
	/// <summary>
	/// The FTP server that stubs/services.sh starts: its root folder and the demo account.
	/// </summary>
	public static class FtpServer
	{
		public const string Host = "localhost";
		public const string Login = "demo";
		public const string Password = "demo123";

		public static readonly string Root = Path.Combine(Environment.GetEnvironmentVariable("DRADAVO_STUBS_RUN") ?? "/tmp/dradavo-stubs", "ftproot");

		/// <summary>
		/// Writes a file into the FTP root for the server to serve.
		/// </summary>
		public static void Put(string remotePath, byte[] data)
		{
			string full = Root + remotePath;
			Directory.CreateDirectory(Path.GetDirectoryName(full));
			File.WriteAllBytes(full, data);
		}
	}

	/// <summary>
	/// Keeps every command and reply an FTPClient logs.
	/// </summary>
	public class CommandLog : IFTPCommandLogger
	{
		public readonly List<string> Lines = new List<string>();
		public Action<string> OnLine = line => { };

		public void LogCommand(string message, bool success)
		{
			Lines.Add(message);
			OnLine(message);
		}
	}
}
