/*
 * String codes for the pending, completed and failed states of an eligibility inquiry.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Constants
{
    public class EligibilityInquiryStatus
    {
        public const string Pending = "PENDING";
        public const string Completed = "COMPLETED";
        public const string Failed = "FAILED";
    }
}
