namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// AllDay is 0, so it is the value when unset; Anytime is the same value.
    /// </summary>
    public enum SearchTime
    {
        AllDay,
        AM,
        PM,
        Anytime = AllDay,
    }
}
