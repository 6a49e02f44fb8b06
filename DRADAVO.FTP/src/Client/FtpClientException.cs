using System;

namespace DRADAVO.FTP.Client
{
	/// <summary>
	/// Raised for failed connections, unexpected replies and bad commands.
	/// </summary>
	public class FtpClientException : Exception
	{
		public FtpClientException(string message)
			: base(message)
		{
		}

		public FtpClientException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
