/*
 * Keeps the latest trace lines in memory so they can be shown as one text block, and a Changed
 * flag tells readers when new lines have arrived.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace DRADAVO.Client.Application.TraceListeners
{
	public class TrailingTraceListener : TraceListener
	{
		private int _maxLines;
		private object _lock = new object();

		private List<string> Lines = new List<string>();
		public bool Changed = true;

		public TrailingTraceListener(int maxLines)
		{
			this._maxLines = maxLines;
			this.TraceOutputOptions = TraceOptions.None;
		}

		public string GetText()
		{
			lock (_lock)
			{
				// Reading clears Changed under the same lock that AddLine uses to set it.
				Changed = false;
				return String.Join("\r\n", Lines.ToArray());
			}
		}

		void AddLine(string message)
		{
			lock (_lock)
			{
				Changed = true;
				// Trims in blocks of 25: with maxLines 100 the list grows to 126, and the next
				// line cuts it to 101 before adding, giving 102.
				if (Lines.Count > _maxLines + 25)
					Lines.RemoveRange(0, 25);
				Lines.Add(message);
			}
		}

		/// <summary>
		/// Text written without a newline is dropped, so only WriteLine messages are kept.
		/// </summary>
		public override void Write(string message)
		{
		}

		public override void WriteLine(string message)
		{
			AddLine(message);
		}
	}
}
