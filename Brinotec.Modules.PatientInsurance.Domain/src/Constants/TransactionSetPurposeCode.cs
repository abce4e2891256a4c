/*
 * Transaction set purpose codes that tell a new eligibility request apart from a cancellation.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Constants
{
    public class TransactionSetPurposeCode
    {
        public const string EligibilityRequestCancellation = "01";
        public const string EligibilityRequest = "13";
    }
}
