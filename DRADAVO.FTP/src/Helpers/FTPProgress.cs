/*
 * Keeps the byte counts and tick-count timestamps of one transfer. Start records the starting
 * offset and time, Progress updates the counts and the latest time, and Complete sets transferred
 * to total. Speed, elapsed, estimated and remaining time are worked out from these fields each
 * time they are read.
 */
using System;

namespace DRADAVO.FTP.Helpers
{
	/// <summary>
	/// class to manage progress bar information
	/// </summary>
	public class FTPProgress
	{
		private Int64 _totalBytes;
		private Int64 _transferedBytes;
		private Int64 _startTime;
		private Int64 _elapsedTime;

		public FTPProgress()
		{

		}

		public void Reset()
		{
			_transferedBytes = 0;
			_totalBytes = 0;
			_startTime = Environment.TickCount;
			_elapsedTime = _startTime;
		}

		public void Start(Int64 transferedBytes, Int64 totalBytes)
		{
			_transferedBytes = transferedBytes;
			_totalBytes = totalBytes;
			_startTime = Environment.TickCount;
			_elapsedTime = _startTime;
		}

		public void Progress(Int64 transferedBytes, Int64 totalBytes)
		{
			_transferedBytes = transferedBytes;
			_totalBytes = totalBytes;
			_elapsedTime = Environment.TickCount;
		}

		public void Complete(Int64 bytescompleted)
		{
			_transferedBytes = _totalBytes;
			_elapsedTime = Environment.TickCount;
		}

		public TimeSpan EstimatedTime
		{
			get
			{
				//estimated time = total bytes / bytes per second
				if (BytesPerSecond == 0)
				{
					return new TimeSpan(0);
				}
				else
				{
					// Integer division truncates and the +1 rounds up: 10000 bytes at 3000 bytes/s
					// gives 3 + 1 = 4 seconds.
					return TimeSpan.FromSeconds(_totalBytes / BytesPerSecond + 1);
				}
			}
		}

		public TimeSpan ElapsedTime
		{
			get
			{
				return TimeSpan.FromMilliseconds(_elapsedTime - _startTime);
			}
		}

		public TimeSpan RemainingTime
		{
			get
			{
				return EstimatedTime - ElapsedTime;
			}
		}

		public Int64 BytesPerSecond
		{
			get
			{
				//bytes per second
				if (ElapsedTime.Ticks == 0)
				{
					// Elapsed time stays zero until Progress or Complete follows Start; returning
					// 0 here also keeps EstimatedTime from dividing by zero.
					return 0;
				}
				else
				{
					// For example, 5000 bytes over 2.0 seconds gives 2500.
					return (Int64)Math.Round(_transferedBytes / ElapsedTime.TotalSeconds);
				}
			}
		}

		public Int64 BytesTotal
		{
			get { return _totalBytes; }
			set { _totalBytes = value; }
		}

		public Int64 BytesTransfered
		{
			get { return _transferedBytes; }
			set { _transferedBytes = value; }
		}

		public float PercentComplete
		{
			get
			{
				if (_totalBytes == 0) return 0;
				float percent = ((float)_transferedBytes / (float)_totalBytes) * 100;
				// Capped at 100 in case the transferred count exceeds the total.
				return Math.Min(percent, 100);
			}
		}
	}
}
