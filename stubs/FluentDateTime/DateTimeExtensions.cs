// Stand-in for FluentDateTime's DateTimeExtensions (the library is not served): comparisons and day, week and month bounds.
using System;

namespace FluentDateTime
{
    public static class DateTimeExtensions
    {
        public static bool IsAfter(this DateTime current, DateTime toCompareWith)
        {
            return current > toCompareWith;
        }

        public static bool IsBefore(this DateTime current, DateTime toCompareWith)
        {
            return current < toCompareWith;
        }

        public static bool IsInFuture(this DateTime dateTime)
        {
            return dateTime > DateTime.Now;
        }

        /// <summary>The last millisecond of the day (23:59:59.999).</summary>
        public static DateTime EndOfDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddMilliseconds(-1);
        }

        /// <summary>Midnight of the latest <paramref name="startDay"/> on or before the date (Sunday unless given).</summary>
        public static DateTime StartOfWeek(this DateTime date, DayOfWeek startDay = DayOfWeek.Sunday)
        {
            var back = ((int)date.DayOfWeek - (int)startDay + 7) % 7;
            return date.Date.AddDays(-back);
        }

        /// <summary>The end of the first <paramref name="endDay"/> on or after the date.</summary>
        public static DateTime EndOfWeek(this DateTime date, DayOfWeek endDay)
        {
            var forward = ((int)endDay - (int)date.DayOfWeek + 7) % 7;
            return date.AddDays(forward).EndOfDay();
        }

        /// <summary>The first day of the date's month, at the same time of day.</summary>
        public static DateTime FirstDayOfMonth(this DateTime date)
        {
            return date.AddDays(1 - date.Day);
        }

        /// <summary>The last day of the date's month, at the same time of day.</summary>
        public static DateTime LastDayOfMonth(this DateTime date)
        {
            return date.FirstDayOfMonth().AddMonths(1).AddDays(-1);
        }
    }
}
