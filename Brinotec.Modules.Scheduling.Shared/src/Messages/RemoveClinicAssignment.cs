/*
 * A command message that takes a clinic resource, named by ResourceId, away from the user named by
 * UserId.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Removing a Clinic from a User")]
    public class RemoveClinicAssignment
        : IMessage
    {
        public string MessageId { get; set; }

        public string ResourceId { get; set; }

        public string UserId { get; set; }
    }
}
