using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Removes an eligibility period of a patient's Medicare.
    /// </summary>
    [MessageDoc("For removing a Medicare Eligibility")]
    public class RemoveMedicareEligibility : IMessage
    {
        public string MessageId { get; set; }

        public string ParentId { get; set; }

        public string EligibilityId { get; set; }
    }
}
