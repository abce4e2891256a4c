namespace Brinotec.Client.Infrastructure.DateAndTime
{
    /// <summary>
    /// Represents the unit of time length name.
    /// </summary>
    public enum TimeSpanUnitLength
    {
        /// <summary>
        /// Long description e.g. 10 days, 10 minutes, 10 hours, 10 months, 10 years, etc.
        /// </summary>
        Long,

        /// <summary>
        /// Short description e.g. 10D, 10M, 10H, 10M, 10Y, etc.
        /// </summary>
        Short,

        /// <summary>
        /// Automatically choose the most appropriate time unit length based on given timespan.
        /// </summary>
        Automatic
    }
}
