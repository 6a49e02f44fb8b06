using System;
using System.Threading;

namespace SingleInstance
{
	/// <summary>
	/// A named mutex decides whether this is the only running instance; a later instance signals
	/// the first through a window message registered under the same name.
	/// </summary>
	public class SingleProgramInstance : IDisposable
	{
		private const int HWND_BROADCAST = 0xFFFF;

		private Mutex _mutex;
		private bool _owned;
		private string _name;

		public SingleProgramInstance(string name)
		{
			_name = name;
			_mutex = new Mutex(true, name, out _owned);
		}

		public bool IsSingleInstance
		{
			get { return _owned; }
		}

		/// <summary>
		/// Posts the message to all top-level windows; the running instance's main window shows
		/// itself on it.
		/// </summary>
		public void RaiseOtherProcess()
		{
			User32.PostMessage((IntPtr)HWND_BROADCAST, User32.RegisterWindowMessage(_name), IntPtr.Zero, IntPtr.Zero);
		}

		public void Dispose()
		{
			if (_owned)
				_mutex.ReleaseMutex();
			_mutex.Close();
		}
	}
}
