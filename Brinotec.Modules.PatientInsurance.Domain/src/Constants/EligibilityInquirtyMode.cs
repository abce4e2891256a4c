/*
 * String codes that say whether eligibility inquiries run in batch or in real time.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Constants
{
    public class EligibilityInquirtyMode
    {
        public const string Batch = "BATCH";
        public const string RealTime = "REALTIME";
    }
}
