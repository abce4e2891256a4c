namespace Brinotec.Client.Infrastructure.Events
{
    /// <summary>
    /// ActionCompleted is 0, the value of any unset field of this type.
    /// </summary>
    public enum AppointmentChangeStatus
    {
        ActionCompleted,
        ActionCancelled,
        // The outcomes the scheduling screens publish and check.
        Succeeded,
        Failed
    }
}
