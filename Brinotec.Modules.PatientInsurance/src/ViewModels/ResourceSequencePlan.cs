/*
 * Holds alternate resource, eligibility and policy holder identifiers plus a display name, with no
 * behavior.
 */
namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    public class ResourceSequencePlan
    {
        public string AlternateResourceId { get; set; }
        public string ResourceEligibilityId { get; set; }
        public string ResourcePolicyHolderId { get; set; }
        public string DisplayName { get; set; }
    }
}
