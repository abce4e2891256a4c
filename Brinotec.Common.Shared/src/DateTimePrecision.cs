namespace Brinotec.Common
{
    /// <summary>
    /// Which parts of a <see cref="DateTimeApprox"/> are known.
    /// </summary>
    public enum DateTimePrecision
    {
        YearOnly,
        MonthAndYear,
        Precise
    }
}
