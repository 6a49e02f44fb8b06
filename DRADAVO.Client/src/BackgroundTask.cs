/*
 * Throttles a periodic job: ExecutePaused calls Execute only once Pause, fifteen minutes by
 * default, has passed since the last call.
 */
using System;
namespace DRADAVO.Client
{
	public abstract class BackgroundTask
	{
		public abstract void Execute();

		public TimeSpan Pause
		{
			get { return _pause; }
			set { _pause = value;
			}
		}
		TimeSpan _pause = new TimeSpan(0,15,0);
		DateTime _nextRun = DateTime.MinValue;
		

		public void ExecutePaused()
		{
			if (DateTime.Now > _nextRun)
			{
				// Set before Execute runs, so a run that throws still waits a full Pause.
				_nextRun = DateTime.Now.Add(Pause);
				Execute();
			}
		}
	}
}
