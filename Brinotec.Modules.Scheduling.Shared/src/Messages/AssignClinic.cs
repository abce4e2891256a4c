/*
 * Request to assign one clinic to one user, both given by id.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Assigning a Clinic to a User")]
    public class AssignClinic
        : IMessage
    {
        public string MessageId { get; set; }

        public string ClinicId { get; set; }

        public string UserId { get; set; }
    }
}
