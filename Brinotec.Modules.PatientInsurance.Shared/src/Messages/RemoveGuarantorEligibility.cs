using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Removes a period of a guarantor.
    /// </summary>
    [MessageDoc("For removing a Guarantor Eligibility")]
    public class RemoveGuarantorEligibility : IMessage
    {
        public string MessageId { get; set; }

        public string ParentId { get; set; }

        public string EligibilityId { get; set; }
    }
}
