using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds a guarantor of a patient: an employer, an insurer, a patient, or a new guarantor named
    /// here, with the periods it guarantees.
    /// </summary>
    [MessageDoc("For adding a Guarantor")]
    public class AddPatientGuarantor : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string GuarantorPatientId { get; set; }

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

        public DateTime DateOfBirth { get; set; }

        public List<AddGuarantorEligibility> Eligibilities { get; set; }
    }
}
