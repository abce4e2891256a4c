/*
 * A plain message for deleting one legal name record of a patient, named by its LegalNameId
 * together with the patient id.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For deleting an existing Legal Name for Patient")]
    public class DeletePatientLegalName : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string LegalNameId { get; set; }

        public string PatientId { get; set; }
    }
}
