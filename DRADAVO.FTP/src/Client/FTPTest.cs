/*
 * Runs one round trip against a server: connect, log in, optionally enable compression, list the
 * directory, upload the file as a .tmp copy, download it back, delete both copies and quit.
 */
using DRADAVO.ExFile;
using DRADAVO.FTP.Helpers;

namespace DRADAVO.FTP.Client
{
	public class FTPTest
	{
		FTPClient _ftpClient;

		public FTPTest(IFTPCommandLogger commandLogger)
		{
			_ftpClient = new FTPClient(commandLogger);
		}

		public void Test1(string host, string login, string password, bool useCompression, string testFilename)
		{
			string origTestFilename = testFilename;
			string remTestFilename = testFilename + ".tmp";
			string locTestFilename = testFilename + ".tmp";

			try
			{
				//Connect
				_ftpClient.Connect(host);

				//Login
				_ftpClient.CmdLogin(login, password);

				//Mode Z
				if (useCompression)
				{
					_ftpClient.CmdModeZ();
				}

				//Dir
				_ftpClient.CmdDir("", FTPClient.DirMode.enhanced);

				//Upload
				_ftpClient.CmdUpload(origTestFilename, remTestFilename, new FTPProgress());

				//Download
				_ftpClient.CmdDownload(remTestFilename, locTestFilename, new FTPProgress());
				// Only the downloaded .tmp copy is removed; the original file stays.
				FileUtil.Delete(locTestFilename);

				//Delete
				_ftpClient.CmdDelete(remTestFilename);

				//Quit
				_ftpClient.CmdQuit();
			}
			finally
			{
				// Runs even if a step throws, so a failed test still closes the command channel.
				_ftpClient.Disconnect();
			}
		}
	}
}
