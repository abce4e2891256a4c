// Stand-in for FluentDateTime's NumberExtensions (the library is not served): int.Years()/Months()/Days()/Hours()/Minutes()/Seconds().
using System;

namespace FluentDateTime
{
    /// <summary>
    /// Turns a number into a span of time. Days and shorter units are plain <see cref="TimeSpan"/>s;
    /// years and months have no fixed length, so they stay calendar units until applied to a date.
    /// </summary>
    public static class NumberExtensions
    {
        public static FluentTimeSpan Years(this int years)
        {
            return new FluentTimeSpan(years, 0);
        }

        public static FluentTimeSpan Months(this int months)
        {
            return new FluentTimeSpan(0, months);
        }

        public static TimeSpan Days(this int days)
        {
            return TimeSpan.FromDays(days);
        }

        public static TimeSpan Hours(this int hours)
        {
            return TimeSpan.FromHours(hours);
        }

        public static TimeSpan Minutes(this int minutes)
        {
            return TimeSpan.FromMinutes(minutes);
        }

        public static TimeSpan Seconds(this int seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        /// <summary>The moment this span before now.</summary>
        public static DateTime Ago(this TimeSpan span)
        {
            return DateTime.Now.Subtract(span);
        }
    }
}
