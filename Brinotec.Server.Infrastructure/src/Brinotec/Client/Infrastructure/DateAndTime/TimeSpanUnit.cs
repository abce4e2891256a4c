namespace Brinotec.Client.Infrastructure.DateAndTime
{
    /// <summary>
    /// Represents the type of time unit.
    /// </summary>
    public enum TimeSpanUnit
    {
        /// <summary>
        /// Value is (number of seconds)
        /// </summary>
        Seconds,

        /// <summary>
        /// Value is (number of minutes)
        /// </summary>
        Minutes,

        /// <summary>
        /// Value is (number of hours)
        /// </summary>
        Hours,

        /// <summary>
        /// Value is (number of days)
        /// </summary>
        Days,

        /// <summary>
        /// Value is (number of weeks)
        /// </summary>
        Weeks,

        /// <summary>
        /// Value is (number of months)
        /// </summary>
        Months,

        /// <summary>
        /// Value is (number of years)
        /// </summary>
        Years
    }
}
