/*
 * A command message that takes an entry off a waiting list by its item id, with a resolution id
 * and comments.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Removing a Patient from a Waiting List")]
    public class RemovePatientFromWaitingList
        : IMessage
    {
        public string MessageId { get; set; }

        public string WaitListItemId { get; set; }

        public string ResolutionId { get; set; }

        public string Comments { get; set; }
    }
}
