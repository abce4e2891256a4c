/*
 * Holds three-character patient record codes that are compared as text, so "001" and "1" never
 * match and the leading zeros must be kept. Several codes share their last two digits and differ
 * in the first, one per variant named by the constant: 022, 122, 222 and 322, for instance, belong
 * to the policy number checks. Being const, each value is compiled into referencing assemblies.
 */
namespace Brinotec.Infrastructure
{
    public static class PatientRecordErrorCodes
    {
        public const string AOBMissing = "001";
        /// <summary>
        /// 002 covers employer information and 102 the employer address; a test for every employer
        /// problem must name both codes.
        /// </summary>
        public const string EmployerInformationIncomplete = "002";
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
        public const string MissingStatusForPolicyHoldersEmployer = "019";
        /// <summary>
        /// 020, 120 and 220 share the digits after the first character, but each is its own string,
        /// so an equality test matches exactly one of them.
        /// </summary>
        public const string PrivateGroupNameOrPlanNameIncomplete = "020";
        public const string MedicaidGroupNameIncomplete = "120";
        public const string MedicaidPlanNameIncomplete = "220";
        /// <summary>
        /// 021 and 121 pair the group-or-plan number checks for private and Medicaid policies.
        /// </summary>
        public const string PrivateGroupNumberOrPlanNumberIncomplete = "021";
        public const string MedicaidGroupNumberOrPlanNumberIncomplete = "121";
        /// <summary>
        /// The four policy-number codes, 022 through 322, keep the same last two digits across
        /// private, workman, third-party and policy holder checks.
        /// </summary>
        public const string PrivateInsurancePolicyNumberMissing = "022";
        public const string WorkmanClaimNumberMissing = "122";
        public const string ThirdPartyPolicyNumberMissing = "222";
        public const string PolicyHolderPolicyNumberMissing = "322";
        public const string MissingPolicyHolderOrMemberNameForPolicy = "023"; // "Policyholders or Members name is missing for this policy"  
        public const string InvalidPolicyHolderOrMemberNameFormat = "024"; // "Policyholders or Members name has an invalid format for the insurance policy."
        public const string InsuredsGenderIsIncomplete = "025";
        /// <summary>
        /// The six insurer-address codes run from 027 to 527, with the first digit stepping by one
        /// for each coverage named.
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
        /// 036, 136 and 236 attach the member-name check to Medicaid, Medicare and Railroad in that
        /// order.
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
