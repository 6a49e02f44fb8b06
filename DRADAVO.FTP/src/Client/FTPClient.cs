using System;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using MivoTix.Compression;
using DRADAVO.FTP.Helpers;
using System.Collections.Generic;
using DRADAVO.FTP.Properties;

namespace DRADAVO.FTP.Client
{
	/// <summary>
	/// Imeplementation of the FTP protocol
	/// </summary>
	public class FTPClient : IFTPCommandLogger
	{
		/// <summary>
		/// Holds the full text of the most recent reply; SIZE and PASV parse their values out of
		/// it, so it must be read right after the matching command.
		/// </summary>
		private string _lastreply = "";
		private bool _loggedIn;
		private bool _modeZ;

		private int _port = 21;

		private TcpClient _command;
		private StreamReader _commandReader;
		private StreamWriter _commandWriter;
		private IFTPCommandLogger _commandLogger;

		public FTPClient(IFTPCommandLogger commandLogger)
		{
			_commandLogger = commandLogger;
		}


		#region Properties

		public bool IsModeZ
		{
			get { return _modeZ; }
		}

		public bool IsConnected
		{
			get
			{
				if (_command == null) return false;
				return _command.Connected;
			}
		}

		public bool IsLoggedIn
		{
			get { return _loggedIn; }
		}

		#endregion


		#region Helper Functions

		private void CheckLogin()
		{
			if (!IsLoggedIn) throw new FtpClientException("User not logged in");
		}

		private void CheckConnected()
		{
			if (!IsConnected) throw new FtpClientException("Not Connected to Host");
		}

		private TcpClient GetCommandSocket(string host, int port, bool keepAlive)
		{
			Settings settings = Settings.Default;
			TcpClient tcpClient = new TcpClient(host, port);
			tcpClient.LingerState = new LingerOption(settings.Command_LingerState_Enabled, settings.Command_LingerState_Seconds);
			tcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, settings.Command_KeepAlive ? 1 : 0);
			tcpClient.NoDelay = settings.Command_NoDelay;
			tcpClient.ReceiveTimeout = settings.Command_ReceieveTimeout_Seconds * 1000;
			tcpClient.ReceiveBufferSize = settings.Command_RecieveBuffer_KB * 1024;
			tcpClient.SendTimeout = settings.Command_SendTimout_Seconds * 1000;
			tcpClient.SendBufferSize = settings.Command_SendBuffer_KB * 1024;
			tcpClient.Client.Ttl = settings.Command_TTL;
			return tcpClient;
		}

		private TcpClient GetDataSocket()
		{
			Settings settings = Settings.Default;
			TcpClient tcpClient = new TcpClient();
			tcpClient.LingerState = new LingerOption(settings.Data_LingerState_Enabled, settings.Data_LingerState_Seconds);
			tcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, settings.Data_KeepAlive ? 1 : 0);
			tcpClient.NoDelay = settings.Data_NoDelay;
			tcpClient.ReceiveBufferSize = settings.Data_RecieveBuffer_KB * 1024;
			tcpClient.ReceiveTimeout = settings.Data_RecieveTimeout_Seconds * 1000;
			tcpClient.SendBufferSize = settings.Data_SendBuffer_KB * 1024;
			tcpClient.SendTimeout = settings.Data_SendTimeout_Seconds * 1000;
			tcpClient.Client.Ttl = settings.Data_TTL;
			return tcpClient;
		}

		#endregion

		#region Core Stuff

		public void Connect(string host)
		{
			if (IsConnected) throw new FtpClientException("Connection already open");
			if (_command != null) throw new FtpClientException("Command channel already exists");
			try
			{
				_command = GetCommandSocket(host, _port, true);
				// Commands and replies use code page 1252 in both directions so file names
				// round-trip byte for byte.
				_commandReader = new StreamReader(_command.GetStream(), Encoding.GetEncoding(1252));
				_commandWriter = new StreamWriter(_command.GetStream(), Encoding.GetEncoding(1252));
				// FTP ends each command with CR LF, whatever the platform's own line end is.
				_commandWriter.NewLine = "\r\n";
			}
			catch (Exception ex)
			{
				throw new FtpClientException("Unable to establish a connection with " + host, ex);
			}
			// The server greets with 220 before any command is accepted.
			ReadReply("220");
		}

		public void Disconnect()
		{
			// Disconnect on a never-connected client does nothing.
			if (_command == null) return;
			_commandReader.Close();
			_commandWriter.Close();
			_command.Close();
			_command = null;
		}

		private string ReadLine()
		{
			string s = _commandReader.ReadLine();
			// null: the server closed the connection
			if (s == null) throw new FtpClientException("Connection closed by server");
			return s;
		}

		private void WriteLine(string s)
		{
			_commandWriter.WriteLine(s);
			_commandWriter.Flush();
		}

		private int StreamCopyChunk(Stream source, Stream destination)
		{
			Byte[] ByteBuffer = new Byte[8192];
			int ret = source.Read(ByteBuffer, 0, ByteBuffer.Length);
			if (ret > 0) destination.Write(ByteBuffer, 0, ret);
			return ret;

		}

		private string StreamCopyToString(Stream source)
		{
			Byte[] ByteBuffer = new Byte[8192];
			int read = 0;
			String ret = "";


			while ((read = source.Read(ByteBuffer, 0, ByteBuffer.Length)) > 0)
			{
				ret += Encoding.GetEncoding(1252).GetString(ByteBuffer, 0, read);
			}

			return ret;
		}

		private int ParseCode(string s)
		{
			try
			{
				return int.Parse(s.Substring(0, 3));
			}
			catch
			{
				throw new FtpClientException("Invalid server response code in: " + s);
			}
		}

		private string GetReply()
		{
			string s = ReadLine();
			_lastreply = s;

			// A multi-line reply ends on a line starting with the same three digits followed by a
			// space; lines are concatenated without separators, and blank or short lines in
			// between are kept as they are.
			string stub = s.Substring(0, 3) + " ";

			while (!s.StartsWith(stub))
			{
				s = ReadLine();
				_lastreply += s;
			}
			if (_lastreply.Length < 4)
			{
				throw new FtpClientException("Invalid Reply From Server");
			}
			else
			{
				return _lastreply;
			}
		}

		private bool ReadReply(string expectedCodes, bool exceptUnexpected)
		{
			string r = GetReply();
			int code = ParseCode(r);

			// expectedCodes is a plain substring test, so a list like "125,150" accepts either
			// code.
			bool success = expectedCodes.Contains(code.ToString());

			LogCommand("<<" + r, success);

			if (!success)
			{
				if (exceptUnexpected)
				{
					throw new FtpClientException("Unexpected reply: " + _lastreply);
				}
			}

			return success;
		}

		private bool ReadReply(string expectedCodes)
		{
			return ReadReply(expectedCodes, true);
		}

		private void SendCommand(string sCmd)
		{
			CheckConnected();
			// A CR or LF inside a command would let it be split into extra commands on the wire.
			if (sCmd.IndexOfAny(new char[] { '\r', '\n' }) >= 0) throw new FtpClientException("Invalid characters in command");
			// Passwords are masked before logging.
			LogCommand(">>" + (sCmd.StartsWith("PASS ") ? "PASS ****" : sCmd), true);
			WriteLine(sCmd);
		}

		private bool ExecCommand(string  sCmd, string replyCode, bool exceptUnexpected)
		{
			SendCommand(sCmd);
			return ReadReply(replyCode, exceptUnexpected);
		}

		private bool ExecCommand(string sCmd, string replyCode)
		{
			return ExecCommand(sCmd, replyCode, true);
		}

		#endregion Core Stuff

		#region FTP Commands

		public void CmdLogin(string sUsername, string sPassword)
		{
			// Empty credentials fall back to anonymous login.
			if (sUsername == "") sUsername = "anonymous";
			if (sPassword == "") sPassword = "anonymous";

			ExecCommand("USER " + sUsername, "331");
			ExecCommand("PASS " + sPassword, "230");
			_loggedIn = true;
		}

		public void CmdCurrentDirectory(string sDirectory)
		{
			ExecCommand("CWD " + sDirectory, "250");
		}

		/// <summary>
		/// Gets the size of a remote file
		/// </summary>
		public Int64 CmdSize(string remFilename)
		{
			// Returns -1 for files the server reports as missing, so a missing remote file is
			// not taken for an empty one.
			if (!ExecCommand("SIZE " + remFilename, "213", false)) return -1;
			return Int64.Parse(_lastreply.Substring(4));
		}

		public void CmdRename(string remFilenameFrom, string remFilenameTo)
		{
			ExecCommand("RNFR " + remFilenameFrom, "350");
			ExecCommand("RNTO " + remFilenameTo, "250");
		}

		public virtual void CmdDelete(string remoteFilename)
		{
			ExecCommand("DELE " + remoteFilename, "250");
		}

		public virtual void CmdQuit()
		{
			// The reply to QUIT is not read; Disconnect should follow.
			SendCommand("QUIT");
			_loggedIn = false;
		}

		public void CmdDownload(string remFilename, string locFilename, FTPProgress ftpProgress)
		{
			Settings settings = Settings.Default;

			//check paramters
			if (remFilename == "") throw new FtpClientException("Remote Filename Empty");

			Stream inputData;
			TcpClient dataSocket;

			//open local file
			FileStream fsLocal = File.Open(locFilename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			Int64 fileSizeLocal = fsLocal.Length;
			try
			{
				// The PASV data connection is opened before SIZE, REST and RETR are sent on the
				// command channel.
				dataSocket = CreateDataConnection();

				using (inputData = GetInputDataStream(dataSocket))
				{
					try
					{
						//recieve data, write to file contineously
						int read = 0;

						Int64 fileSizeRemote = CmdSize(remFilename);

						//if same size we are done already
						if (fileSizeLocal == fileSizeRemote)
						{
							return;
						}

						//Resume; a local file larger than the remote one is not a part of it and starts over
						Int64 ResumeFrom = fileSizeLocal > fileSizeRemote ? 0 : Math.Max(fileSizeLocal - (settings.Data_RecieveResume_KB * 1024), 0);
						// The local file position must match the REST offset or the overlap is
						// written in the wrong place.
						fsLocal.Position = ResumeFrom;
						ExecCommand("REST " + ResumeFrom, "350");

						//get file
						ExecCommand("RETR " + remFilename, "125,150");
						// Bytes past the resume point are received again; none of the old ones stay.
						fsLocal.SetLength(ResumeFrom);

						//init progress
						ftpProgress.Start(fsLocal.Position, fileSizeRemote);

						while ((read = StreamCopyChunk(inputData, fsLocal)) > 0)
						{
							//progress
							ftpProgress.Progress(ftpProgress.BytesTransfered + read, ftpProgress.BytesTotal);
						}

						//progress
						ftpProgress.Complete(ftpProgress.BytesTotal);
					}
					finally
					{
						//close
						inputData.Flush();
						inputData.Close();
						dataSocket.Close();
					}
				}

				//check reply
				ReadReply("226");

			}
			finally
			{
				fsLocal.Close();
			}

		}

		public void CmdUpload(string locFilename, string remFilename, FTPProgress ftpProgress)
		{
			Settings settings = Settings.Default;

			//check local file
			if (!File.Exists(locFilename)) throw new FtpClientException("Local file not found");

			//open local file
			FileStream fsLocal = File.OpenRead(locFilename);
			try
			{
				//open data connection
				TcpClient dataSocket = CreateDataConnection();

				//write to data connection
				using (Stream outputData = GetOutputDataStream(dataSocket))
				{
					try
					{
						//send data.read chunks, write to net
						int read = 0;
						Int64 fileSizeRemote = CmdSize(remFilename);
						Int64 fileSizeLocal = fsLocal.Length;

						//if the same size we are done already
						if (fileSizeLocal == fileSizeRemote)
						{
							return;
						}

						//Resume; a remote file larger than the local one is not a part of it and starts over
						Int64 ResumeFrom = fileSizeRemote > fileSizeLocal ? 0 : Math.Max(fileSizeRemote - (settings.Data_SendResume_KB * 1024), 0);
						fsLocal.Position = ResumeFrom;
						ExecCommand("REST " + ResumeFrom, "350");

						//Send file
						ExecCommand("STOR " + remFilename, "125,150");

						//init progress
						ftpProgress.Start(fsLocal.Position, fsLocal.Length);

						while ((read = StreamCopyChunk(fsLocal, outputData)) > 0)
						{
							//progress
							ftpProgress.Progress(ftpProgress.BytesTransfered + read, ftpProgress.BytesTotal);

						}

						//progress
						ftpProgress.Complete(ftpProgress.BytesTotal);
					}
					finally
					{
						//close
						outputData.Flush();
						outputData.Close();
						dataSocket.Close();
					}
				}

				//check reply
				ReadReply("226");
			}
			finally
			{
				fsLocal.Close();
			}
		}

		public void CmdModeZ()
		{
			// A refusal is not an error; compression just stays off.
			_modeZ = ExecCommand("MODE Z", "200", false);
		}

		public enum DirMode
		{
			/// <summary>
			/// Directory of filenames in the "current" directory
			/// </summary>
			simple,

			/// <summary>
			/// Directory details taken from the LIST command
			/// </summary>
			enhanced
		}


		/// <summary>
		/// Returns the directory of the given directory
		/// </summary>
		public FTPFile[] CmdDir(string sDir, DirMode dirMode)
		{
			string s = "";
			TcpClient dataSocket = CreateDataConnection();
			Stream inputData = GetInputDataStream(dataSocket);
			try
			{

				//do it
				switch (dirMode)
				{
					case DirMode.enhanced:
						ExecCommand("LIST " + sDir, "125,150");
						break;

					default:
						ExecCommand("NLST " + sDir, "125,150");
						break;
				}

				//read result directly
				s = StreamCopyToString(inputData);
			}
			finally
			{
				//close
				inputData.Flush();
				inputData.Close();
				dataSocket.Close();
				inputData.Dispose();
			}

			// The listing must be fully read and the socket closed before the 226 reply arrives.
			ReadReply("226");

			return ParseDir(s, dirMode);
		}

		private FTPFile[] ParseDir(string directoryStr, DirMode dirMode)
		{
			//parse with a regular expression
			const string fileRegEx = @"(?<rights>[-rwx]{10,})\s*\d+\s*\S+\s+\S+\s+(?<size>\d+)\s(?<date>[a-z]{3}\s+\d+)\s+(?<time>\d+:\d+)\s(?<filename>.*)";
			const string iisRegEx = @"(?<date>\d+-\d+-\d+)\s{2}(?<time>\d+:\d+[AP]{1}M{1})\s{2,}(?<size>\d+)\s(?<filename>.*)";
			Regex rx = new Regex(fileRegEx + "|" + iisRegEx, RegexOptions.IgnoreCase);
			Regex rx2 = new Regex("(?<filename>.*)", RegexOptions.IgnoreCase);

			List<FTPFile> ret = new List<FTPFile>();

			string[] lines = directoryStr.Replace("\r", "").Split('\n');

			foreach (string l in lines)
			{
				if (l == "") continue;

				Match m;
				switch (dirMode)
				{
					case DirMode.enhanced:
						m = rx.Match(l);

						if (m.Success)
							ret.Add(new FTPFile(m.Groups["filename"].Value, long.Parse(m.Groups["size"].Value), DateTime.MinValue));
						break;
					default:
						m = rx2.Match(l);

						if (m.Success)
							ret.Add(new FTPFile(m.Groups["filename"].Value, -1, DateTime.MinValue));
						break;
				}
			}

			return ret.ToArray();

		}

		private IPEndPoint ParsePASVAddress(string pasv)
		{
			//get the suff between the ()
			int start = _lastreply.IndexOf("(");
			int end = _lastreply.IndexOf(")");

			//parse
			string rest = _lastreply.Substring(start + 1, end - start - 1);
			string[] socket = rest.Split(',');

			// The last two of the six numbers are the port's high and low bytes, e.g. 19,136 gives
			// 19*256+136 = 5000.
			int Port = (int.Parse(socket[4]) * 256 + int.Parse(socket[5]));

			//the data connection goes to the host of the command connection
			System.Net.IPAddress address = ((IPEndPoint)_command.Client.RemoteEndPoint).Address;

			//build and return end point
			return new IPEndPoint(address, Port);
		}

		private TcpClient CreateDataConnection()
		{
			//(passive = we connect to the server)
			ExecCommand("PASV", "227");

			//create our end
			TcpClient ret = GetDataSocket();
			try
			{
				//get the servers ip
				IPEndPoint remoteEnd = ParsePASVAddress(_lastreply);

				//connect
				ret.Connect(remoteEnd);
			}
			catch
			{
				ret.Close();
				throw;
			}

			return ret;
		}

		private Stream GetInputDataStream(TcpClient tcpClient)
		{
			// In mode Z both directions of the data channel pass through zlib streams.
			if (_modeZ) return new ZStream(tcpClient.GetStream(), CompressionMode.Decompress);
			return tcpClient.GetStream();
		}

		private Stream GetOutputDataStream(TcpClient tcpClient)
		{
			if (_modeZ) return new ZStream(tcpClient.GetStream(), CompressionMode.Compress, CompressionLevel.Fast);
			return tcpClient.GetStream();
		}

		#endregion FTP Commands

		#region IFTPCommandLogger Members

		public void LogCommand(string message, bool success)
		{
			if (_commandLogger != null) _commandLogger.LogCommand(message, success);
		}

		#endregion
	}
}
