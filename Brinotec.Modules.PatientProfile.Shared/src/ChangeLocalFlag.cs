/*
 * Message changing an existing local flag, found by its long id, giving it a new status, day
 * counts and description plus a reason for the edit.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying a Local Patient Record Flag")]
    public class ChangeLocalFlag : IMessage
    {
        public string MessageId { get; set; }

        public long LocalFlagId { get; set; }

        public bool Status { get; set; }

        public int ReviewFrequencyDays { get; set; }

        public int NotificationDays { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Unlike AddLocalFlag, no name or type is carried here, and ReasonForEdit has no
        /// counterpart in that message.
        /// </summary>
        public string ReasonForEdit { get; set; }
    }
}
