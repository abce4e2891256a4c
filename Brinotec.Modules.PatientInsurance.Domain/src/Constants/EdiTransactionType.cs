/*
 * String codes that tell an eligibility inquiry apart from an eligibility response.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Constants
{
    public class EdiTransactionType
    {
        public const string EligibilityInquiry = "1";
        public const string EligibilityResponse= "2";
    }
}
