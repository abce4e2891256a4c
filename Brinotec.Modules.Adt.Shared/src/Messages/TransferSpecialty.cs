/*
 * Settable IMessage payload of string identifiers and a transfer time, with no validation; it
 * carries the same property set as TransferProvider.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
    public class TransferSpecialty : IMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        /// <summary>
        /// Defaults to DateTime.MinValue when not assigned.
        /// </summary>
        public System.DateTime TransferDateTime { get; set; }

        public string AdmissionId { get; set; }

        public string FacilityTreatingSpecialtyId { get; set; }

        public string AttendingPhysicianId { get; set; }

        public string Diagnosis { get; set; }
    }
}
