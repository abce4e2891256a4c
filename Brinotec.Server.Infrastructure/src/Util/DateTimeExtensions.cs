/*
 * Converts between DateTime and a compact text form: years since 1700, then MMDD, then optionally
 * a dot and HHMM with trailing zeros dropped. FromInternal pads the time with zeros to undo that
 * trimming.
 */
using System;

namespace Brinotec.Infrastructure.Util
{
	public static class DateTimeExtensions
	{
		public static DateTime FromInternal(this string date)
		{
			if (!String.IsNullOrEmpty(date))
			{
				var yr = Convert.ToInt32(date.Substring(0, 3)) + 1700;
				var month = Convert.ToInt32(date.Substring(3, 2));
				var day = Convert.ToInt32(date.Substring(5, 2));

				if (month == 0)
				{
					month = 1;
				}

				if (day == 0)
				{
					day = 1;
				}

				// Break time
				var dotIndex = date.IndexOf('.');
				// Example: "3240115.143" gives hour 14 and minute "3", scaled to 30, so 2024-01-15
				// 14:30. Text with no dot pads to ".000", which is midnight; null or empty text
				// has already returned 1700-01-01.
				string timestr = (dotIndex < 0 ? "." : date.Substring(dotIndex)).PadRight(4,'0');
				var hour = Convert.ToInt32(timestr.Substring(1, 2));
				var minstr = timestr.Substring(3);
				var min = Convert.ToInt32(timestr.Substring(3));
				if (minstr.Length == 1 && min < 6 && min != 0)
					min = min * 10;
				
				return new DateTime(yr, month, day, hour, min, 0);
			}
			return new DateTime(1700, 1, 1);
		}

		public static string ToInternal(this DateTime date, bool second = false)
		{
			if (date < new DateTime(1700, 1, 1)){
				return null;
			} 
			var mm = date.Month.ToString();
			var dd = date.Day.ToString();

			var strDate = (date.Year - 1700) +(mm.Length == 2 ? mm : "0" + mm) +(dd.Length == 2 ? dd : "0" + dd);
			var hh = date.Hour.ToString().PadLeft(2, '0');
			var min = date.Minute.ToString().PadLeft(2, '0');
			string strTime;
			if(second)
			{
				var ss = date.Second.ToString().PadLeft(2, '0');
				strTime = (hh + min + ss);
			}else
			{
                strTime = (hh + min);
			}
			// Example: 2024-01-15 14:30 gives "3240115.143"; at 00:00 every time digit is trimmed
			// away, leaving "3240115." with the dot.
			return strDate + "." + strTime.TrimEnd('0');
			
		}
	}
}
