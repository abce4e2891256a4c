using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Removes an eligibility period of a patient's railroad retirement.
    /// </summary>
    [MessageDoc("For removing a Railroad Eligibility")]
    public class RemoveRailroadEligibility : IMessage
    {
        public string MessageId { get; set; }

        public string ParentId { get; set; }

        public string EligibilityId { get; set; }
    }
}
