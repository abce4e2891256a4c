/*
 * Settable IMessage payload addressing an existing transfer by numeric ids; no field is validated
 * or defaulted, so unset longs are zero.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
    public class UpdateWardTransfer : IMessage
    {
        public string MessageId { get; set; }

        public string MovementTypeId { get; set; }

        /// <summary>
        /// A long here, whereas the other transfer messages carry AdmissionId as a string.
        /// </summary>
        public long AdmissionId { get; set; }

        public long TransferId { get; set; }

        public System.DateTime TransferDateTime { get; set; }

        public long WardId { get; set; }

        public long RoomBedId { get; set; }

        public string FacilityTreatingSpecialtyId { get; set; }

        public string AttendingPhysicianId { get; set; }
    }
}
