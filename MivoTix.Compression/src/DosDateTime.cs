using System;

namespace MivoTix.Compression
{
	/// <summary>
	/// A date and time in the MS-DOS form the ZIP headers hold, to two seconds.
	/// </summary>
	public class DosDateTime
	{
		private ushort _date;
		private ushort _time;

		public DosDateTime(DateTime dateTime)
		{
			// Bits: year since 1980 (7), month (4), day (5); hours (5), minutes (6), seconds / 2 (5).
			_date = (ushort) (((dateTime.Year - 1980) << 9) | (dateTime.Month << 5) | dateTime.Day);
			_time = (ushort) ((dateTime.Hour << 11) | (dateTime.Minute << 5) | (dateTime.Second / 2));
		}

		public ushort Date
		{
			get { return _date; }
		}

		public ushort Time
		{
			get { return _time; }
		}

		public static DateTime ToDateTime(ushort date, ushort time)
		{
			return new DateTime((date >> 9) + 1980, (date >> 5) & 0xF, date & 0x1F,
				time >> 11, (time >> 5) & 0x3F, (time & 0x1F) * 2);
		}
	}
}
