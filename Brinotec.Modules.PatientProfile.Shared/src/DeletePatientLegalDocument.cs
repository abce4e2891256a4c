/*
 * A plain message for deleting one of a patient's legal documents, named by the document's id
 * together with the owning patient's id.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For deleting an existing Legal Document for Patient")]
    public class DeletePatientLegalDocument : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientLegalDocumentId { get; set; }

        public string PatientId { get; set; }
    }
}
