/*
 * Lists time units from Seconds up to Years, with implicit values 0 to 6, plus a Long, Short or
 * Automatic label length.
 */
namespace Brinotec.Client.Infrastructure.DateAndTime
{
    public enum TimeSpanUnit
    {
        Seconds,
        Minutes,
        Hours,
        Days,
        Weeks,
        Months,
        Years
    }

    public enum TimeSpanUnitLength
    {
        Long,
        Short,
        Automatic
    }
}
