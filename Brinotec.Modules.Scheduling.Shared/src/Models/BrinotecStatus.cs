namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// Values run 0 to 5 as listed first, and the default is Scheduled. Appointment.BrinotecStatus
    /// gives one of these six; the names after them are the ones other screens and reports use.
    /// </summary>
    public enum BrinotecStatus
    {
        Scheduled,
        CheckedIn,
        CheckedOut,
        NoShow,
        CancelledByPatient,
        CancelledByClinic,
        NoVisit,
        PartialCompleteVisit,
        CompleteVisit,
        NotYetArrived,
        InProgress,
        Charted,
        ReadyForCheckout,
        PostCare,
        Discharged,
        Cancel,
        Cancelled,
        ConsultantCancelled,
        NotArrived
    }
}
