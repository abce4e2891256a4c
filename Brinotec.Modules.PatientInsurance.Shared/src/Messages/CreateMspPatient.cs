using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Starts the Medicare secondary payer questionnaire of a patient, completed by the signed-on user
    /// today.
    /// </summary>
    [MessageDoc("For starting a Medicare Secondary Payer Questionnaire")]
    public class CreateMspPatient : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }
    }
}
