/*
 * Response that returns a patient ID, linked to its request through the correlation ID handed to
 * the MessageResponse base.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    public class CreatePatientResponse : MessageResponse, IPatientMessage
    {
        public string PatientId { get; set; }

        public CreatePatientResponse(string corelationId, string patientId)
            : base(corelationId)
        {
            PatientId = patientId;
        }
    }
}
