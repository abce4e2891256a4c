/*
 * Two sets of string constants that tag problems found in a patient record: three-letter regions
 * naming an area of the record, and three-digit codes naming the specific problem. Both are const
 * strings, so their values are compiled into every referencing assembly, and changing one means
 * rebuilding those callers.
 */
namespace Brinotec.Infrastructure
{
    /// <summary>
    /// Every value is exactly three uppercase letters and all are distinct, so regions compare by
    /// plain string equality.
    /// </summary>
    public static class PatientRecordErrorRegions
    {
        public const string All = "ALL";
        public const string Profile = "PRO";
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

    /// <summary>
    /// Codes are strings, not integers, so leading zeros survive: "001" is not equal to "1". The
    /// last two digits name a check and the hundreds digit picks a variant, e.g. 020 private, 120
    /// Medicaid group name, 220 Medicaid plan name.
    /// </summary>
    public static class PatientRecordErrorCodes
    {
        public const string AOBMissing = "001";
        public const string EmployerInformationIncomplete = "002";
        /// <summary>
        /// 102 is the address variant of 002, sharing its last two digits.
        /// </summary>
        public const string EmployerAddressIncomplete = "102";
        public const string AOBExpired = "003";
        public const string MSPMissing = "004";
        public const string MSPExpired = "005";
        public const string PatientsAddressIncomplete = "006";
        public const string PatientsDateOfBirthIncomplete = "007";
        public const string PatientsMaritalStatusIncomplete = "008";
        public const string PatientsGenderIncomplete = "009";
        public const string PolicyHolderAddressIsMissing = "010";
        public const string PolicyIsSupplementalToMedicare = "011";
        public const string GuarantorAddressIncomplete = "012";
        public const string ROIMissing = "013";
        public const string ROIExpired1Year = "014";
        public const string EmergencyContactIncomplete = "015";
        public const string RelationshipToPolicyHolderMissing = "016";
        public const string CoverageTypeNotDefinedForThePolicy = "017";
        /// <summary>
        /// The sequence jumps from 017 to 019 and has other gaps (026, 028, 029, 032, 033, 044 to
        /// 047, 051); every value is distinct, so a new code must be checked against all existing
        /// ones.
        /// </summary>
        public const string MissingStatusForPolicyHoldersEmployer = "019";
        public const string PrivateGroupNameOrPlanNameIncomplete = "020";
        public const string MedicaidGroupNameIncomplete = "120";
        public const string MedicaidPlanNameIncomplete = "220";
        public const string PrivateGroupNumberOrPlanNumberIncomplete = "021";
        public const string MedicaidGroupNumberOrPlanNumberIncomplete = "121";
        /// <summary>
        /// Policy-number checks share the 22 suffix: 022 private, 122 workman claim, 222 third
        /// party, 322 policy holder.
        /// </summary>
        public const string PrivateInsurancePolicyNumberMissing = "022";
        public const string WorkmanClaimNumberMissing = "122";
        public const string ThirdPartyPolicyNumberMissing = "222";
        public const string PolicyHolderPolicyNumberMissing = "322";
        public const string MissingPolicyHolderOrMemberNameForPolicy = "023";
        public const string InvalidPolicyHolderOrMemberNameFormat = "024";
        public const string InsuredsGenderIsIncomplete = "025";
        /// <summary>
        /// Insurer-address checks share 27: 027 general, then 127 Medicaid, 227 Medicare, 327
        /// Railroad, 427 workman, 527 third party.
        /// </summary>
        public const string InsurersAddressIncomplete = "027";
        public const string MedicaidInsurersAddressIncomplete = "127";
        public const string MedicareInsurersAddressIncomplete = "227";
        public const string RailroadInsurersAddressIncomplete = "327";
        public const string WorkmanInsurersAddressIncomplete = "427";
        public const string ThirdPartyInsurersAddressIncomplete = "527";
        public const string MedicaidCoverageTypeMissing = "030";
        public const string MedicaidRateCodeMissing = "031";
        public const string PatientHasOpenCaseWithBenefitCoordinator = "034";
        public const string ParentInformationMissingForMinor = "035";
        /// <summary>
        /// Member-name checks share 36: 036 Medicaid, 136 Medicare, 236 Railroad.
        /// </summary>
        public const string MedicaidMemberNameMissingOrIncorrectFormat = "036";
        public const string MedicareMemberNameMissingOrIncorrectFormat = "136";
        public const string RailroadMemberNameMissingOrIncorrectFormat = "236";
        public const string InternetAccessInfoPast1Year = "037";
        public const string PatientEthnicityIncomplete = "038";
        public const string PatientMigrantInformationIncomplete = "039";
        public const string PatientHomelessInformationIncomplete = "040";
        public const string PatientLanguageInformationIncomplete = "041";
        public const string PatientPreferredLanguageMissing = "042";
        public const string PatientHouseholdIncomePeriodIncomplete = "043";
        public const string PatientCurrentCommunityMissing = "048";
        public const string PatientEthnicityDeclinedToAnswer = "049";
        public const string PatientLanguageDeclinedToAnswer = "050";
        public const string PatientRaceIncomplete = "052";
        public const string PatientGenderUnknown = "053";
        public const string PatientBeneficiaryMissing = "054";
        public const string PatientEligibilityMissing = "055";
        public const string PatientTribeMissing = "056";
        public const string PatientIndianQuantamMissing = "057";
    }
}
