/*
 * Entry point that logs start and stop and runs the main form only in the first instance,
 * otherwise handing over to the already running process. Any exception is logged as critical,
 * shown in a message box and rethrown, so "Client stopped" is logged only after a normal exit.
 */
using System;
using System.Windows.Forms;
using SingleInstance;
using DRADAVO.Client.Application;

namespace DRADAVO.Client
{
	static class Program
	{
		public static XtraMainForm MainForm;
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			try
			{
				Logger.LogInformation("Client started");

				try
				{
					using (SingleProgramInstance spi = new SingleProgramInstance("DRADAVO.Client"))
					{
						if (spi.IsSingleInstance)
						{
							MainForm = new XtraMainForm();
							System.Windows.Forms.Application.Run(MainForm);
						}
						else
							spi.RaiseOtherProcess();
					}
				}
				catch (Exception exn)
				{
					Logger.LogCritical("Unhandled exception: {0}", exn);
					// Rethrowing lets the outer handler also show the exception to the user.
					throw;
				}
			}
			catch (Exception exn)
			{
				MessageBox.Show(exn.ToString());
				throw;
			}
			Logger.LogInformation("Client stopped");
		}
	}
}
