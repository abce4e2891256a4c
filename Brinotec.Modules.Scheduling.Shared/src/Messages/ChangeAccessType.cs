/*
 * Request to change an existing access type, found by AccessTypeId. It carries the same fields as
 * AddAccessType: name, inactive flag, R, G, B and PreventAccess.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Changing an Access Type")]
    public class ChangeAccessType
        : IMessage
    {
        public string MessageId { get; set; }

        public string AccessTypeId { get; set; }

        public string Name { get; set; }

        public bool Inactive { get; set; }

        public int R { get; set; }

        public int G { get; set; }

        public int B { get; set; }

        public bool PreventAccess { get; set; }
    }
}
