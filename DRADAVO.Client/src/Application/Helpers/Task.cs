/*
 * Runs a subclass's Run on a thread-pool thread. Start sets an executing flag before queuing the
 * work, and InternalRun clears it when Run ends. InternalRun also holds the worker thread so that
 * Abort can reach it.
 */
using System;
using System.Threading;

namespace DRADAVO.Client.Application.Helpers {
	public abstract class Task {
		private Boolean _executing = false;
		private Thread _thread = null;

		public Boolean IsExecuting {
			get { return _executing; }
		}
		private static void StartTask(Object parameter) {
			((Task)parameter).InternalRun();
		}

		private void InternalRun() {
			_thread = Thread.CurrentThread;

			try {
				Run();
			} finally {
				_executing = false;
				_thread = null;
			}
		}

		public void Start() {
			_executing = true;
			ThreadPool.QueueUserWorkItem(new WaitCallback(StartTask), this);
		}

		public void Abort() {
			if (_thread != null) {
				_thread.Abort();
			}
		}
		public void Stop() {
			Abort();
		}

		public abstract void Run();
	}
}
