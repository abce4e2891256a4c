namespace Brinotec.Common.Models
{
    /// <summary>
    /// The weight of a patient record notification. The upper-case names are the same values as
    /// their mixed-case twins.
    /// </summary>
    public enum RecordNotificationStatus
    {
        Error,
        ERROR = Error,
        Warning,
        WARNING = Warning,
        Incomplete,
        Message
    }
}
