namespace Brinotec.Client.Infrastructure.Events
{
    /// <summary>
    /// Implicit values run 0 to 18 in declaration order; reordering changes stored or compared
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
        Schedule,
        // The changes the scheduling screens publish and switch on.
        Modified,
        Checked_Out,
        UndoCancel,
        MoveToBooked,
        MoveToCheckedIn,
        MoveToInProgress,
        MoveToCharted,
        MoveToReadyForCheckout,
        MoveToPostCare,
        MoveToDischarged
    }
}
