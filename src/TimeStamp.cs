using System;
using System.Globalization;

namespace DRAVEVIO.PCM.DRCON
{
	public class TimeStamp
	{
		protected int day, month, year, hour, minutes;
		protected decimal seconds;

		/// <summary>
		/// Initializes the time stamp to 1/1/1900 00:00:00.
		/// </summary>
		public TimeStamp()
		{
			day = 1;
			month = 1;
			year = 1900;
			hour = 0;
			minutes = 0;
			seconds = 0;
		}

		/// <summary>
		/// Accepted values [1..31]
		/// </summary>
		public int Day
		{
			get
			{
				return day;
			}
			set
			{
				if (value > 0 && value <= 31)
					day = value;
			}
		}
		/// <summary>
		/// Expressed [1..12]
		/// </summary>
		public int Month
		{
			get
			{
				return month;
			}
			set
			{
				if (value > 0 && value <= 12)
					month = value;
			}
		}
		/// <summary>
		/// Accepted values [1900 .. 9999]
		/// </summary>
		public int Year
		{
			get
			{
				return year;
			}
			set
			{
				if (value >= 1900 && value <= 9999)
					year = value;
			}
		}
		/// <summary>
		/// Expressed [0..23]
		/// </summary>
		public int Hour
		{
			get
			{
				return hour;
			}
			set
			{
				if (value >= 0 && value <= 23)
					hour = value;
			}
		}
		/// <summary>
		/// Accepted values [0..59]
		/// </summary>
		public int Minutes
		{
			get
			{
				return minutes;
			}
			set
			{
				if (value >= 0 && value <= 59)
					minutes = value;
			}
		}
		/// <summary>
		/// Accepted values [0.0..59.999999]
		/// </summary>
		public decimal Seconds
		{
			get
			{
				return seconds;
			}
			set
			{
				if (value >= 0 && value <= 59.999999m)
					seconds = value;
			}
		}

		/// <summary>
		/// Subtracts given amount of seconds.
		/// </summary>
		/// <param name="s">Amount of seconds to be subtracted.
		/// Allowed range [0..59.999999].
		/// </param>
		public void subtract(decimal s)
		{
			// Whole minutes go into the DateTime, and the seconds are added as 100 ns ticks (1 s =
			// 10,000,000 ticks).
			DateTime clock = new DateTime(Year, Month, Day, Hour, Minutes, 0);
			long sub = clock.Ticks;
			sub += (long)(seconds * TimeSpan.TicksPerSecond);
			sub -= (long)(s * TimeSpan.TicksPerSecond);
			// Keeps the fraction of a second that DateTime.Second would drop. For 10.25 s minus
			// 2.5 s the rest is 7,500,000, giving 7.75 s.
			long rest = sub % TimeSpan.TicksPerSecond;
			// Crossing a minute, hour or day boundary is handled by DateTime, but a result before
			// year 1 throws.
			clock = new DateTime(sub);
			seconds = clock.Second + (decimal)rest/TimeSpan.TicksPerSecond;
			minutes = clock.Minute;
			hour = clock.Hour;
			day = clock.Day;
			month = clock.Month;
			year = clock.Year;
		}

		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		/// <returns>The created copy</returns>
		public TimeStamp Clone()
		{
			TimeStamp t = new TimeStamp();
			// The values go through the setters, which accept every value that a valid TimeStamp
			// holds.
			t.Day = this.Day;
			t.Month = this.Month;
			t.Year = this.Year;
			t.Hour = this.Hour;
			t.Minutes = this.Minutes;
			t.Seconds = this.Seconds;
			return t;
		}

		public override string ToString()
		{
			return day + "/"
				+ month + "/"
				+ year + ","
				+ hour.ToString("00") + ":"
				+ minutes.ToString("00") + ":"
				+ seconds.ToString("00.000000", CultureInfo.InvariantCulture) + "\r\n";
		}
	}
}
