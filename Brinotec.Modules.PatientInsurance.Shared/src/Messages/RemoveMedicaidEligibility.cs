using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Removes an eligibility period of a Medicaid coverage.
    /// </summary>
    [MessageDoc("For removing a Medicaid Eligibility")]
    public class RemoveMedicaidEligibility : IMessage
    {
        public string MessageId { get; set; }

        public string ParentId { get; set; }

        public string EligibilityId { get; set; }
    }
}
