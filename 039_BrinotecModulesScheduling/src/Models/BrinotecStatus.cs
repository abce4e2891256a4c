namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// Values run 0 to 5 as listed, and the default is Scheduled.
    /// </summary>
    public enum BrinotecStatus
    {
        Scheduled,
        CheckedIn,
        CheckedOut,
        NoShow,
        CancelledByPatient,
        CancelledByClinic
    }
}
