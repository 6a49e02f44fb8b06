using System;

namespace DRADAVO.Client.Application.Helpers
{
	public class TimerTask
	{
		private TimeSpan _timeSpan;
		private DateTime _nextExecution;

		/// <summary>
		/// Get/Set the executionInterval
		/// </summary>
		public TimeSpan Interval 
		{ 
			get { return _timeSpan; }
			// A new Interval applies only after the next due run, since the pending time is kept.
			set { _timeSpan = value; }
		}

		bool _enabled = true;
		/// <summary>
		/// Default constructor, interval 1 hour
		/// </summary>
		/// <param name="executeImediately"></param>
		public TimerTask(bool executeImediately)
		{
			// Interval defaults to 1 hour; Execute returns false until Enabled is set.
			_timeSpan = new TimeSpan(1,0,0);
			_enabled = false; //off because we dont know time span
			Reset();

			// Due from construction, so the first Execute call just after returns true.
			if (executeImediately)
				_nextExecution = DateTime.Now;
		}

		/// <summary>
		/// Constructor with timespan
		/// </summary>
		/// <param name="timeSpan"></param>
		/// <param name="executeImediately"></param>
		public TimerTask(TimeSpan timeSpan, bool executeImediately)
		{
			_timeSpan = timeSpan;
			Reset();

			if (executeImediately)
				_nextExecution = DateTime.Now;
		}

		/// <summary>
		/// Constructor with interval in milliseconds
		/// </summary>
		/// <param name="milliSeconds"></param>
		/// <param name="executeImediately"></param>
		public TimerTask(int milliSeconds, bool executeImediately)
		{
			// Milliseconds, so 1500 gives 1.5 seconds.
			_timeSpan = new TimeSpan(0,0,0,0,milliSeconds);
			Reset();

			if (executeImediately)
				_nextExecution = DateTime.Now;
		}

		/// <summary>
		/// Enable/Disable TimerTask
		/// </summary>
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>
		/// Internal Reset
		/// </summary>
		private void Reset()
		{
			_nextExecution = DateTime.Now.Add(_timeSpan);
		}
		

		/// <summary>
		/// Returns true if it is time
		/// </summary>
		/// <returns></returns>
		public bool Execute()
		{
			if (!_enabled)
				return false;

			// Needs now strictly past the due time; the next one counts from now, so delays add
			// up. With 10 s, polled at 10.5 s, next is due at 20.5 s.
			if (_nextExecution >= DateTime.Now)
				return false;

			Reset();
			return true;
		}
	}
}
