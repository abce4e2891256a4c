/*
 * Message asking for a local flag to be defined, with its name, type, status, description, and day
 * counts for review frequency and notification.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Adding a Local Patient Record Flag")]
    public class AddLocalFlag : IMessage
    {
        public string MessageId { get; set; }

        public string Name { get; set; }

        public bool Status { get; set; }

        public string TypeId { get; set; }

        /// <summary>
        /// These are plain ints, so an omitted value arrives as 0 rather than null.
        /// </summary>
        public int ReviewFrequencyDays { get; set; }

        public int NotificationDays { get; set; }

        public string Description { get; set; }
    }
}
