/*
 * Request to add an access type with its name, inactive flag, PreventAccess flag and the R, G and
 * B integers; unlike ChangeAccessType it carries no id.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Adding an Access Type")]
    public class AddAccessType
        : IMessage
    {
        public string MessageId { get; set; }

        public string Name { get; set; }

        public bool Inactive { get; set; }

        public int R { get; set; }

        public int G { get; set; }

        public int B { get; set; }

        public bool PreventAccess { get; set; }
    }
}
