/*
 * Settable IMessage payload that mixes string identifiers with two long location fields; no
 * property is checked, so unset longs read as zero.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
    public class TransferWard : IMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string AdmissionId { get; set; }

        public System.DateTime TransferDateTime { get; set; }

        public string SpecialtyId { get; set; }

        public string AttendingPhysicianId { get; set; }

        public string Comments { get; set; }

        public long WardLocationId { get; set; }

        /// <summary>
        /// A long here, whereas ReactivateBed and TransferBed carry RoomBedId as a string.
        /// </summary>
        public long RoomBedId { get; set; }
    }
}
