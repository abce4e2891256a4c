/*
 * Plain data carrier implementing IMessage: every property is a public settable auto-property with
 * no defaults or checks, so unset strings stay null.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
    public class ReactivateBed : IMessage
    {
        public string MessageId { get; set; }

        public string RoomBedId { get; set; }

        public string OutOfServiceDateId { get; set; }

        public System.DateTime ReturnToServiceDate { get; set; }

        public string Comments { get; set; }
    }
}
