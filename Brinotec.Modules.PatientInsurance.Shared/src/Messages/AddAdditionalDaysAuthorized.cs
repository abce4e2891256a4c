using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds days (or, for an outpatient authorization, visits) to a prior authorization; ParentId is
    /// the authorization's id.
    /// </summary>
    [MessageDoc("For adding Days or Visits to a Prior Authorization")]
    public class AddAdditionalDaysAuthorized : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string ParentId { get; set; }

        public DateTime DateAuthObtained { get; set; }

        public string ReferenceNumber { get; set; }

        public string ContactPerson { get; set; }

        public int NumberOfAuthorizations { get; set; }

        public string AdditionalDaysNotes { get; set; }
    }
}
