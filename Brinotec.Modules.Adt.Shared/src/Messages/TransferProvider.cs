/*
 * Settable IMessage payload pairing string identifiers with a transfer time; nothing enforces that
 * any field is filled, so unset strings remain null.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
    public class TransferProvider : IMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        /// <summary>
        /// If left unset, this holds DateTime.MinValue rather than null.
        /// </summary>
        public System.DateTime TransferDateTime { get; set; }

        public string AdmissionId { get; set; }

        public string AttendingPhysicianId { get; set; }

        public string Diagnosis { get; set; }

        public string TreatingSpecialtyId { get; set; }
    }
}
