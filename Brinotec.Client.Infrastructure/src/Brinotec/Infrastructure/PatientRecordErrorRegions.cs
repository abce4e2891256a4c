/*
 * Holds three-letter region codes, each distinct, with All as "ALL"; they are letters, unlike the
 * numeric error codes.
 */
namespace Brinotec.Infrastructure
{
    public static class PatientRecordErrorRegions
    {
        public const string All = "ALL";
        public const string Profile = "PRO";
        /// <summary>
        /// AOBandROI maps to the single code "AOB".
        /// </summary>
        public const string AOBandROI = "AOB";
        public const string PriorAuth = "PRI";
        public const string BenefitsCase = "CAS";
        public const string Medicare = "MCR";
        public const string Medicaid = "MCD";
        public const string Private = "PVT";
        public const string Railroad = "RLD";
        public const string WorkmanComp = "WRK";
        public const string ThirdPartyLiability = "TPL";
        public const string Guarantor = "GUR";
        public const string MSPSurvey = "MSP";
    }
}
