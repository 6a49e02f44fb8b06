using System;
using System.Diagnostics;
using System.IO;
using DRADAVO.Client.Application.TraceListeners;

namespace DRADAVO.Client.Application
{
	/// <summary>
	/// Writes each line with its time and level through System.Diagnostics.Trace, to the day's log
	/// file beside the program and to the live log the main window shows.
	/// </summary>
	public static class Logger
	{
		/// <summary>
		/// The recent lines, for the main window.
		/// </summary>
		public static readonly TrailingTraceListener Trailing = new TrailingTraceListener(500);

		static Logger()
		{
			string folder = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
			Trace.Listeners.Add(new FlatFileTraceListener(Path.Combine(folder, "Client.log"), 10));
			Trace.Listeners.Add(Trailing);
			Trace.AutoFlush = true;
		}

		public static void LogVerbose(string format, params object[] args)
		{
			Log("Verbose", format, args);
		}

		public static void LogInformation(string format, params object[] args)
		{
			Log("Information", format, args);
		}

		public static void LogWarning(string format, params object[] args)
		{
			Log("Warning", format, args);
		}

		public static void LogError(string format, params object[] args)
		{
			Log("Error", format, args);
		}

		public static void LogCritical(string format, params object[] args)
		{
			Log("Critical", format, args);
		}

		/// <summary>
		/// A message without arguments is written as it is, braces and all.
		/// </summary>
		private static void Log(string level, string format, object[] args)
		{
			string message = args.Length == 0 ? format : string.Format(format, args);
			Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1,-11} {2}", DateTime.Now, level, message));
		}
	}
}
