/*
 * Defines string constants naming reference-data categories, grouped by area in regions. Each
 * value is the same text as its identifier, so every value in the class is distinct. Because they
 * are const, the values are copied into each assembly that uses them at compile time, and a change
 * takes effect there only after that assembly is rebuilt.
 */
namespace Brinotec.Infrastructure
{
    /// <summary>
    /// All members are const and are reached through the type name, for example
    /// ReferenceDataName.Sex. They are usable wherever C# requires a constant, such as switch cases
    /// and attribute arguments.
    /// </summary>
    public class ReferenceDataName
    {
        #region Analytics Reference Data

        /// <summary>
        /// The parentheses around each literal have no effect; the value here is exactly
        /// 'EligibilityServiceType'.
        /// </summary>
        public const string EligibilityServiceType = ("EligibilityServiceType");
        public const string ClaimDataProviderType = ("ClaimDataProviderType");
        public const string ClinicServiceCategory = ("ClinicServiceCategory");

        #endregion

        #region Appointment Reference Data

        /// <summary>
        /// Regions only group the source and add no prefix, so a constant's value does not depend
        /// on its region. This region holds 50 of the class's 89 constants.
        /// </summary>
        public const string OverallStatusOfApplication = ("OverallStatusOfApplication");
        public const string ApplicationSubmittedVia = ("ApplicationSubmittedVia");
        public const string PatientApplicationType = ("PatientApplicationType");
        public const string ClaimStatus = ("ClaimStatus");
        public const string PresentOnAdmissionIndicator = ("PresentOnAdmissionIndicator");
        public const string RailroadPrefix = ("RailroadPrefix");
        public const string RailroadBeneficiary = ("RailroadBeneficiary");
        public const string HoldersEmploymentStatus = ("HoldersEmploymentStatus");
        public const string MedicareBeneficiary = ("MedicareBeneficiary");
        public const string MedicareSuffix = ("MedicareSuffix");
        public const string MedicareSecondaryReason = ("MedicareSecondaryReason");
        /// <summary>
        /// String equality compares whole values, so short values such as 'State', 'Sex' and
        /// 'Status' stay distinct from longer ones like 'LegalSex' or 'ClaimStatus'.
        /// </summary>
        public const string State = ("State");
        public const string PatientResidence = ("PatientResidence");
        public const string Relationship = ("Relationship");
        public const string Sex = ("Sex");
        public const string EmploymentStatus = ("EmploymentStatus");
        public const string Race = ("Race");
        public const string Beneficiary = ("Beneficiary");
        public const string Ethnicity = ("Ethnicity");
        public const string MaritalStatus = ("MaritalStatus");
        public const string ReasonForNoSSN = ("ReasonForNoSSN");
        public const string Religion = ("Religion");
        public const string RaceAndEthnicityCollectionMethod = ("RaceAndEthnicityCollectionMethod");
        public const string PatientEligibility = ("PatientEligibility");
        public const string AccessTheWebFrom = ("AccessTheWebFrom");
        public const string VietnamServiceIndicated = ("VietnamServiceIndicated");
        public const string BranchOfService = ("BranchOfService");
        public const string Facility = ("Facility");
        public const string RhiStatus = ("RhiStatus");
        public const string IcdDiagnosis = ("IcdDiagnosis");
        public const string HomelessType = ("HomelessType");
        public const string HomelessStatus = ("HomelessStatus");
        public const string MigrantWorkerType = ("MigrantWorkerType");
        public const string MigrantWorkerStatus = ("MigrantWorkerStatus");
        public const string GenderIdentity = ("GenderIdentity");
        public const string LegalSex = ("LegalSex");
        public const string SexualOrientation = ("SexualOrientation");
        public const string Pronouns = ("Pronouns");
        public const string InterpreterRequired = ("InterpreterRequired");
        public const string EnglishProficiency = ("EnglishProficiency");
        public const string EligibilityModifiers = ("EligibilityModifiers");
        public const string HouseholdIncomePeriod = ("HouseholdIncomePeriod");
        public const string PatientRecordDisposition = ("PatientRecordDisposition");
        public const string SSNVerificationStatus = ("SSNVerificationStatus");
        public const string PreferredReminderMethod = ("PreferredReminderMethod");
        public const string DisplayIncrementsPerHour = ("DisplayIncrementsPerHour");
        public const string SequenceCategory = ("SequenceCategory");
        public const string WaitingListPriority = ("WaitingListPriority");
        public const string WaitingListReason = ("WaitingListReason");
        /// <summary>
        /// When adding a constant, keep its value equal to its identifier; that keeps every value
        /// in the class distinct.
        /// </summary>
        public const string CancellationReasonTypes = ("CancellationReasonTypes");

        #endregion

        #region Authorization Reference Data

        public const string CaseType = ("CaseType");
        /// <summary>
        /// Renaming an identifier with a refactoring tool does not change its string, and editing
        /// the string does not rename the identifier. The two are kept equal only by hand.
        /// </summary>
        public const string Status = ("Status");
        public const string ClinicStop = ("ClinicStop");
        public const string HospitalLocationService = ("HospitalLocationService");
        public const string OverbookLevel = ("OverbookLevel");
        public const string AuthorizationType = ("AuthorizationType");
        public const string AuthorizationStatus = ("AuthorizationStatus");
        public const string ServiceCategory = ("ServiceCategory");
        public const string InsurerStatus = ("InsurerStatus");
        public const string InsurerType = ("InsurerType");
        public const string TypeOfInsurer = ("TypeOfInsurer");
        public const string InsurerScreenDisplay = ("InsurerScreenDisplay");
        public const string RxBillingStatus = ("RxBillingStatus");
        public const string CoveragePlanType = ("CoveragePlanType");
        public const string MasOutOfService = ("MasOutOfService");
        public const string AdmissionSource = ("AdmissionSource");
        public const string PatientMovementAdmissionType = ("PatientMovementAdmissionType");
        public const string WardLocationNursingService = ("WardLocationNursingService");
        public const string AuthorizationDateBedType = ("AuthorizationDateBedType");
        public const string SeriouslyIll = ("SeriouslyIll");
        public const string RoomBedDescription = ("RoomBedDescription");
        public const string FinalASheetDefault = ("FinalASheetDefault");
        public const string Condition = ("Condition");
        public const string ProviderBillableUnbillable = ("ProviderBillableUnbillable");
        public const string ProviderUnbillableDentalCategory = ("ProviderUnbillableDentalCategory");
        public const string AdaCodeExceptions = ("AdaCodeExceptions");
        public const string EntitledToMedicareBasedOn = ("EntitledToMedicareBasedOn");
        public const string PrfType = ("PrfType");
        public const string ChartDeficiencyGrouping = ("ChartDeficiencyGrouping");
        public const string DentalToothSystem = ("DentalToothSystem");
        public const string DentalAreaOfOralActivity = ("DentalAreaOfOralActivity");
        public const string DentalOperativeExceptions = ("DentalOperativeExceptions");

        #endregion

        #region Billing Reference Data

        /// <summary>
        /// Removing or renaming a public constant breaks compilation of every caller that names it.
        /// </summary>
        public const string ExportType = ("ExportType");
        public const string AccidentType = ("AccidentType");
        public const string ClaimVisitType = ("ClaimVisitType");
        public const string ClaimPendingStatus = ("ClaimPendingStatus");

        #endregion
    }
}
