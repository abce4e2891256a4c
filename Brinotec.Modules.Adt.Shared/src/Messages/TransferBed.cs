/*
 * Settable IMessage payload holding string identifiers and one DateTime, with no validation or
 * defaults.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
    public class TransferBed : IMessage
    {
        public string MessageId { get; set; }

        public string AdmissionId { get; set; }

        public string RoomBedId { get; set; }

        public System.DateTime TransferDateTime { get; set; }
    }
}
