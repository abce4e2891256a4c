using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds a type of patient application.
    /// </summary>
    [MessageDoc("For adding a Patient Application Type")]
    public class AddPatientApplicationType : IMessage
    {
        public string MessageId { get; set; }

        public string ApplicationType { get; set; }
    }
}
