/*
 * Message asking for a legal document to be attached to the patient, naming its kind by
 * LegalDocumentId and carrying the document and three optional dates.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For adding a Legal Document for Patient")]
    public class AddPatientLegalDocument : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string LegalDocumentId { get; set; }

        public string Document { get; set; }

        /// <summary>
        /// All three dates are nullable, so any of them may be left unset.
        /// </summary>
        public DateTime? EffectiveDate { get; set; }

        public DateTime? DateAddedToFile { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
