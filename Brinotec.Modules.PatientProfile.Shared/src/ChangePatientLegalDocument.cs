/*
 * Message changing a legal document already on the patient's file, found by
 * PatientLegalDocumentId, with the same kind, document and three optional dates as
 * AddPatientLegalDocument.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For modifying a Legal Document of Patient")]
    public class ChangePatientLegalDocument : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        /// <summary>
        /// PatientLegalDocumentId picks the patient's entry, while LegalDocumentId names the kind
        /// of document.
        /// </summary>
        public string PatientLegalDocumentId { get; set; }

        public string LegalDocumentId { get; set; }

        public string Document { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public DateTime? DateAddedToFile { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
