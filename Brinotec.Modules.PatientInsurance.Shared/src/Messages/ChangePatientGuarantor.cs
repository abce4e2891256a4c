/*
 * Message payload for changing a patient's guarantor, picked by GuarantorId, with address,
 * relation and reference fields.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Changes a guarantor of a patient.
    /// </summary>
    [MessageDoc("For changing a Guarantor")]
    public class ChangePatientGuarantor : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string GuarantorId { get; set; }

        /// <summary>
        /// GuarantorPatientId is a separate field from PatientId, so the guarantor and the patient
        /// are held as distinct references.
        /// </summary>
        public string GuarantorPatientId { get; set; }

        /// <summary>
        /// InsurerId is a string here, unlike the nullable long InsurerId of the other messages.
        /// </summary>
        public string InsurerId { get; set; }

        public string EmployerId { get; set; }

        public string RelationId { get; set; }

        public string GenderId { get; set; }

        public string StateId { get; set; }

        public string Name { get; set; }

        public string Street { get; set; }

        public string City { get; set; }

        public string Zip { get; set; }

        public string ReferenceNumber { get; set; }

        public string PoNumber { get; set; }

        /// <summary>
        /// DateOfBirth is not nullable and defaults to DateTime.MinValue when omitted.
        /// </summary>
        public DateTime DateOfBirth { get; set; }
    }
}
