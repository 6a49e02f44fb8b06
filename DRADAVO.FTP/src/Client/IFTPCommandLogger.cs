namespace DRADAVO.FTP.Client
{
	/// <summary>
	/// Interface to log ftp commands/replies
	/// </summary>
	public interface IFTPCommandLogger
	{
		/// <summary>
		/// Called once per sent command and per reply; success is false for unexpected reply codes.
		/// </summary>
		void LogCommand(string message, bool success);
	}
}
