namespace Brinotec.Client.Infrastructure.Events
{
    /// <summary>
    /// Implicit values run 0 to 8 in declaration order; reordering changes stored or compared
    /// integers.
    /// </summary>
    public enum AppointmentChangeAction
    {
        CheckIn,
        CheckOut,
        CancelledByClinic,
        CancelledByPatient,
        NoShow,
        UndoAction,
        UndoCheckOut,
        Data,
        Schedule
    }
}
