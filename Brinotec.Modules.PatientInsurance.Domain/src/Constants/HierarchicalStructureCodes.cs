/*
 * X12 hierarchical structure code that marks a transaction as an eligibility inquiry.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Constants
{
    public class HierarchicalStructureCodes
    {
        public const string EligibilityInquiry = "0022";
    }
}
