// Stand-in for FluentDateTime's FluentTimeSpan (the library is not served): a span in calendar years and months.
using System;

namespace FluentDateTime
{
    /// <summary>A span of whole calendar years and months, applied with <see cref="DateTime.AddYears"/> and <see cref="DateTime.AddMonths"/>.</summary>
    public struct FluentTimeSpan
    {
        public FluentTimeSpan(int years, int months)
        {
            Years = years;
            Months = months;
        }

        public int Years { get; }

        public int Months { get; }

        /// <summary>The moment this span before now, e.g. 18.Years().Ago() is this day and time 18 years back.</summary>
        public DateTime Ago()
        {
            return DateTime.Now.AddYears(-Years).AddMonths(-Months);
        }
    }
}
