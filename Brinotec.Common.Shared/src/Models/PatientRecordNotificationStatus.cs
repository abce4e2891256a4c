namespace Brinotec.Common.Models
{
    /// <summary>
    /// The weight of a <see cref="PatientRecordNotification"/>.
    /// </summary>
    public enum PatientRecordNotificationStatus
    {
        Error,
        Warning
    }
}
