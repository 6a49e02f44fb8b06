/*
 * Writes trace output to one file per day, named from a template with the date inserted. Every
 * write and flush goes through GetStreamWriter. When the day has changed since the open file was
 * created, it closes that file, opens or appends to today's file and deletes the files for older
 * dates. The file date starts at its minimum value, so the first write always opens a file.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;

namespace DRADAVO.Client.Application.TraceListeners {
	/// <summary>
	/// Writes to a flat log file
	/// </summary>
	public class FlatFileTraceListener : TraceListener {
		private string _filenameTemplate;
		private StreamWriter _streamWriter;

		/// <summary>
		/// Date of the open file; MinValue means no file is open, which makes IsReadyToRoll true.
		/// </summary>
		DateTime _currentFileDate = DateTime.MinValue;
		int _maxDays = 10;

		public FlatFileTraceListener(string filenameTemplate, int maxDays) {
			_filenameTemplate = filenameTemplate;
			_maxDays = maxDays;
		}

		#region Overrides
		public override void Flush() {
			base.Flush();
			GetStreamWriter().Flush();
		}

		private bool IsReadyToRoll {
			get { return _currentFileDate.Date < DateTime.Now.Date; }
		}

		private StreamWriter GetStreamWriter() {
			if (IsReadyToRoll) {
				CloseCurrentStream();
				CreateNewStream();
				PurgeOldFiles();
			}
			return _streamWriter;
		}

		private List<String> GetOldFilenames() {
			List<String> filenames = new List<String>();
			// Example: with maxDays 10, this lists names for the dates 10 through 374 days before
			// the current file date, so files from the last 9 days are kept.
			for (int i = 0; i < 365; i++) {
				filenames.Add(CreateFilename(_currentFileDate.Date.AddDays(-(_maxDays + i))));
			}
			return filenames;
		}

		private void PurgeOldFiles() {
			List<String> filenames = GetOldFilenames();

			string dirname = Path.GetDirectoryName(_filenameTemplate);
			string[] files = Directory.GetFiles(dirname);

			foreach (string file in files) {
				// Matches on the full path string, so only files whose names the template produces
				// for those dates are deleted.
				if (filenames.Contains(file)) {
					File.Delete(file);
				}
			}
		}

		private string CreateFilename(DateTime date) {
			// Inserts the date before the file name's extension. Example: log.txt on
			// 1 February 2024 becomes "log 2024-02-01.txt".
			string name = Path.GetFileNameWithoutExtension(_filenameTemplate) + " " + date.ToString("yyyy-MM-dd");
			return Path.Combine(Path.GetDirectoryName(_filenameTemplate), name + Path.GetExtension(_filenameTemplate));
		}

		private void CreateNewStream() {
			_currentFileDate = DateTime.Now.Date;

			string filename = CreateFilename(_currentFileDate);

			string dirname = Path.GetDirectoryName(filename);
			Directory.CreateDirectory(dirname);

			_streamWriter = new StreamWriter(filename, true);
		}

		private void CloseCurrentStream() {
			if (_streamWriter != null) {
				_streamWriter.Close();
			}
			_streamWriter = null;
		}

		/// <summary>
		/// Closes the day's file; a later write opens it again.
		/// </summary>
		protected override void Dispose(bool disposing) {
			CloseCurrentStream();
			_currentFileDate = DateTime.MinValue;
			base.Dispose(disposing);
		}

		public override void Write(string message) {
			GetStreamWriter().Write(message);
		}

		public override void WriteLine(string message) {
			GetStreamWriter().WriteLine(message);
		}
		#endregion
	}
}
