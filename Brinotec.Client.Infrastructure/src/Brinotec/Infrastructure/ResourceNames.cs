/*
 * String keys that name reference data lists, server resources and resource actions. Every field
 * but one is const, so its value is copied into referencing code at compile time. A changed value
 * therefore reaches other assemblies only when they are rebuilt. Some strings appear in more than
 * one class, so code that keys only on the string cannot tell which class a value came from.
 */
namespace Brinotec.Infrastructure
{

    /// <summary>
    /// Names of reference data lists. Every value here is spelled exactly like its field, and no
    /// value repeats within this class.
    /// </summary>
    public class ReferenceDataName
    {
        public const string EligibilityServiceType = "EligibilityServiceType";
        public const string ClaimDataProviderType = "ClaimDataProviderType";
        public const string ClinicServiceCategory = "ClinicServiceCategory";
        public const string OverallStatusOfApplication = "OverallStatusOfApplication";
        public const string ApplicationSubmittedVia = "ApplicationSubmittedVia";
        public const string PatientApplicationType = "PatientApplicationType";
        public const string ClaimStatus = "ClaimStatus";
        public const string PresentOnAdmissionIndicator = "PresentOnAdmissionIndicator";
        public const string RailroadPrefix = "RailroadPrefix";
        public const string RailroadBeneficiary = "RailroadBeneficiary";
        public const string HoldersEmploymentStatus = "HoldersEmploymentStatus";
        public const string MedicareBeneficiary = "MedicareBeneficiary";
        public const string MedicareSuffix = "MedicareSuffix";
        public const string MedicareSecondaryReason = "MedicareSecondaryReason";
        public const string State = "State";
        /// <summary>
        /// Same string as ResourceNames.PatientResidence, so a lookup keyed only on the string
        /// treats the two as one key.
        /// </summary>
        public const string PatientResidence = "PatientResidence";
        public const string Relationship = "Relationship";
        public const string Sex = "Sex";
        public const string EmploymentStatus = "EmploymentStatus";
        public const string Race = "Race";
        public const string Beneficiary = "Beneficiary";
        public const string Ethnicity = "Ethnicity";
        public const string MaritalStatus = "MaritalStatus";
        public const string ReasonForNoSSN = "ReasonForNoSSN";
        public const string Religion = "Religion";
        public const string RaceAndEthnicityCollectionMethod = "RaceAndEthnicityCollectionMethod";
        public const string PatientEligibility = "PatientEligibility";
        public const string AccessTheWebFrom = "AccessTheWebFrom";
        public const string VietnamServiceIndicated = "VietnamServiceIndicated";
        public const string BranchOfService = "BranchOfService";
        public const string Facility = "Facility";
        public const string RhiStatus = "RhiStatus";
        public const string IcdDiagnosis = "IcdDiagnosis";
        public const string HomelessType = "HomelessType";
        public const string HomelessStatus = "HomelessStatus";
        public const string MigrantWorkerType = "MigrantWorkerType";
        public const string MigrantWorkerStatus = "MigrantWorkerStatus";
        /// <summary>
        /// GenderIdentity and SexualOrientation below share their values with the ResourceNames
        /// fields of the same names.
        /// </summary>
        public const string GenderIdentity = "GenderIdentity";
        /// <summary>
        /// "LegalSex" differs from ResourceNames.PatientLegalSex, so the two keys are not
        /// interchangeable.
        /// </summary>
        public const string LegalSex = "LegalSex";
        public const string SexualOrientation = "SexualOrientation";
        public const string Pronouns = "Pronouns";
        public const string InterpreterRequired = "InterpreterRequired";
        public const string EnglishProficiency = "EnglishProficiency";
        public const string EligibilityModifiers = "EligibilityModifiers";
        public const string HouseholdIncomePeriod = "HouseholdIncomePeriod";
        public const string PatientRecordDisposition = "PatientRecordDisposition";
        public const string SSNVerificationStatus = "SSNVerificationStatus";
        public const string PreferredReminderMethod = "PreferredReminderMethod";
        public const string DisplayIncrementsPerHour = "DisplayIncrementsPerHour";
        public const string SequenceCategory = "SequenceCategory";
        public const string WaitingListPriority = "WaitingListPriority";
        public const string WaitingListReason = "WaitingListReason";
        /// <summary>
        /// The value ends in "Types", unlike ResourceNames.CancellationReasons; each key is matched
        /// character for character.
        /// </summary>
        public const string CancellationReasonTypes = "CancellationReasonTypes";
        public const string CaseType = "CaseType";
        public const string Status = "Status";
        public const string ClinicStop = "ClinicStop";
        public const string HospitalLocationService = "HospitalLocationService";
        public const string OverbookLevel = "OverbookLevel";
        public const string AuthorizationType = "AuthorizationType";
        public const string AuthorizationStatus = "AuthorizationStatus";
        public const string ServiceCategory = "ServiceCategory";
        public const string InsurerStatus = "InsurerStatus";
        public const string InsurerType = "InsurerType";
        public const string TypeOfInsurer = "TypeOfInsurer";
        public const string InsurerScreenDisplay = "InsurerScreenDisplay";
        public const string RxBillingStatus = "RxBillingStatus";
        public const string CoveragePlanType = "CoveragePlanType";
        public const string MasOutOfService = "MasOutOfService";
        public const string AdmissionSource = "AdmissionSource";
        public const string PatientMovementAdmissionType = "PatientMovementAdmissionType";
        public const string WardLocationNursingService = "WardLocationNursingService";
        public const string AuthorizationDateBedType = "AuthorizationDateBedType";
        public const string SeriouslyIll = "SeriouslyIll";
        /// <summary>
        /// Same string as ResourceNames.RoomBedDescription, which is a static field rather than a
        /// const.
        /// </summary>
        public const string RoomBedDescription = "RoomBedDescription";
        public const string FinalASheetDefault = "FinalASheetDefault";
        public const string Condition = "Condition";
        public const string ProviderBillableUnbillable = "ProviderBillableUnbillable";
        public const string ProviderUnbillableDentalCategory = "ProviderUnbillableDentalCategory";
        public const string AdaCodeExceptions = "AdaCodeExceptions";
        public const string EntitledToMedicareBasedOn = "EntitledToMedicareBasedOn";
        public const string PrfType = "PrfType";
        public const string ChartDeficiencyGrouping = "ChartDeficiencyGrouping";
        public const string DentalToothSystem = "DentalToothSystem";
        public const string DentalAreaOfOralActivity = "DentalAreaOfOralActivity";
        public const string DentalOperativeExceptions = "DentalOperativeExceptions";
        public const string ExportType = "ExportType";
        public const string AccidentType = "AccidentType";
        public const string ClaimVisitType = "ClaimVisitType";
        /// <summary>
        /// ResourceNames.ClaimPendingStatus holds the same value.
        /// </summary>
        public const string ClaimPendingStatus = "ClaimPendingStatus";
    }

    /// <summary>
    /// Names of server resources. Values match their field names except for PatientApplications.
    /// </summary>
    public class ResourceNames
    {
        public const string ClaimForm = "ClaimForm";
        public const string VerifyESignature = "VerifyESignature";
        public const string Credentials = "Credentials";
        public const string GrouvellaTo = "GrouvellaTo";
        public const string SchedulingResourceGroup = "SchedulingResourceGroup";
        public const string FederalHolidays = "FederalHolidays";
        public const string SchedulingClinic = "SchedulingClinic";
        public const string Language = "Language";
        public const string KeepAlive = "KeepAlive";
        public const string PatientRecordFlags = "PatientRecordFlags";
        public const string PatientFlags = "PatientFlags";
        public const string Letter = "Letter";
        public const string ClinicResource = "ClinicResource";
        public const string AvailableSlots = "AvailableSlots";
        public const string Reports = "Reports";
        public const string PatientRecordNotification = "PatientRecordNotification";
        public const string PatientAddressHistory = "PatientAddressHistory";
        public const string Guarantor = "Guarantor";
        public const string WorkmansCompensation = "WorkmansCompensation";
        public const string ThirdPartyLiability = "ThirdPartyLiability";
        public const string Employer = "Employer";
        public const string CoverageType = "CoverageType";
        public const string PolicyHolder = "PolicyHolder";
        public const string PolicyMember = "PolicyMember";
        public const string EmployerGroupInsurance = "EmployerGroupInsurance";
        public const string Insurer = "Insurer";
        public const string PatientBanner = "PatientBanner";
        public const string PatientPrivateInsurer = "PatientPrivateInsurer";
        public const string PrivateInsurer = "PrivateInsurer";
        public const string Patients = "Patients";
        public const string PatientDemographics = "PatientDemographics";
        /// <summary>
        /// Shares the value "PatientResidence" with ReferenceDataName.PatientResidence.
        /// </summary>
        public const string PatientResidence = "PatientResidence";
        public const string PatientInsurance = "PatientInsurance";
        public const string ResourceSequenceGroup = "ResourceSequenceGroup";
        public const string MedicareEligible = "MedicareEligible";
        public const string MedicaidEligible = "MedicaidEligible";
        public const string RailroadEligible = "RailroadEligible";
        public const string CommandService = "CommandService";
        public const string ReferenceData = "ReferenceData";
        public const string Resources = "Resources";
        public const string PriorAuthorization = "PriorAuthorization";
        public const string Login = "Login";
        public const string Logout = "Logout";
        public const string ConfiguredFacility = "ConfiguredFacility";
        public const string BenefitCoordinatorCase = "BenefitCoordinatorCase";
        /// <summary>
        /// The field name is plural, but its value is the singular "PatientApplication", so callers
        /// get the singular key.
        /// </summary>
        public const string PatientApplications = "PatientApplication";
        public const string Person = "Person";
        public const string PersonSearch = "PersonSearch";
        public const string Community = "Community";
        public const string Tribe = "Tribe";
        public const string ModuleCatalog = "ModuleCatalog";
        public const string MedicareSecondaryPayer = "MedicareSecondaryPayer";
        public const string MspSurvey = "MspSurvey";
        public const string RegistrationParameters = "RegistrationParameters";
        public const string Appointment = "Appointment";
        public const string HospitalLocation = "HospitalLocation";
        public const string MedicalCenterDivision = "MedicalCenterDivision";
        public const string PatientProfile = "PatientProfile";
        public const string PatientsNotes = "PatientsNotes";
        public const string ReleaseOfInformation = "ReleaseOfInformation";
        public const string AssignmentOfBenefits = "AssignmentOfBenefits";
        public const string UserPreferredClinics = "UserPreferredClinics";
        public const string ClinicParameters = "ClinicParameters";
        public const string ClinicConfigurationParameters = "ClinicConfigurationParameters";
        /// <summary>
        /// The value repeats the field's spelling, so any matching key must use exactly that
        /// spelling.
        /// </summary>
        public const string AvailibilityConfigurationParameter = "AvailibilityConfigurationParameter";
        public const string AppointmentStatus = "AppointmentStatus";
        public const string GuarantorInsurer = "GuarantorInsurer";
        public const string ClinicAppointment = "ClinicAppointment";
        public const string WaitingList = "WaitingList";
        public const string ClinicWaitingList = "ClinicWaitingList";
        public const string CancellationReasons = "CancellationReasons";
        public const string SystemParameters = "SystemParameters";
        public const string Logging = "Logging";
        public const string SchedulingResource = "SchedulingResource";
        public const string InsuranceNavigation = "InsuranceNavigation";
        public const string AccessType = "AccessType";
        public const string ProviderNarrative = "ProviderNarrative";
        public const string AlternateResourceDetail = "AlternateResourceDetail";
        public const string EligibilityModifier = "EligibilityModifier";
        public const string LetterType = "LetterType";
        public const string WardBeds = "WardBeds";
        public const string Wards = "Wards";
        public const string WardLocations = "WardLocations";
        public const string WardLocationsConfiguration = "WardLocationsConfiguration";
        public const string InpatientAdmissions = "InpatientAdmissions";
        public const string WardAdmissions = "WardAdmissions";
        public const string FacilityMovementType = "FacilityMovementType";
        public const string RoomBed = "RoomBed";
        /// <summary>
        /// Static rather than const. It is read at run time, can be reassigned, and cannot be used
        /// as a switch case label or attribute argument, unlike its neighbours.
        /// </summary>
        public static string RoomBedDescription = "RoomBedDescription";
        public const string WardsWhichCanAssign = "WardsWhichCanAssign";
        public const string InpatientAdmission = "InpatientAdmission";
        public const string RoombedAdmissions = "RoombedAdmissions";
        public const string DischargeStatus = "DischargeStatus";
        public const string InpatientWardParameters = "InpatientWardParameters";
        public const string GarralinAdtParameters = "GarralinAdtParameters";
        public const string AvailableBeds = "AvailableBeds";
        public const string AdtForms = "AdtForms";
        public const string AdtMedicalCenterDivisions = "AdtMedicalCenterDivisions";
        public const string PatientIncompleteCharts = "PatientIncompleteCharts";
        public const string VisitTypes = "VisitTypes";
        public const string MandatoryFieldSite = "MandatoryFieldSite";
        public const string PatientBenefits = "PatientBenefits";
        public const string AccessBlocks = "AccessBlocks";
        public const string CurrentInpatientAdmission = "CurrentInpatientAdmission";
        public const string TransferFacility = "TransferFacility";
        public const string AdmissionDischargeDashboard = "AdmissionDischargeDashboard";
        public const string FacilityTreatingSpecialty = "FacilityTreatingSpecialty";
        public const string CategoryPrioritizingSequence = "CategoryPrioritizingSequence";
        public const string EligibilityTransaction = "EligibilityTransaction";
        public const string EligibilityResponse = "EligibilityResponse";
        public const string EligibilityRequestAccessibility = "EligibilityRequestAccessibility";
        /// <summary>
        /// LocalFlag and LocalFlags are separate keys that differ only by the trailing s. The same
        /// holds for PatientPrfAssignments and PatientPrfAssignment, and for ChartDeficiencies and
        /// ChartDeficiency.
        /// </summary>
        public const string LocalFlag = "LocalFlag";
        public const string LocalFlags = "LocalFlags";
        public const string NationalFlags = "NationalFlags";
        public const string PrfParameters = "PrfParameters";
        public const string PatientPrfAssignments = "PatientPrfAssignments";
        public const string PatientPrfAssignment = "PatientPrfAssignment";
        public const string Institutions = "Institutions";
        public const string ChartDeficiencies = "ChartDeficiencies";
        public const string ChartDeficiency = "ChartDeficiency";
        public const string PatientHospitalizations = "PatientHospitalizations";
        public const string IncompleteChart = "IncompleteChart";
        public const string IncompleteChartStatus = "IncompleteChartStatus";
        public const string CoverageTypeClinicStop = "CoverageTypeClinicStop";
        public const string ProviderClass = "ProviderClass";
        /// <summary>
        /// BillingCoverageTypes and BillingCoverageType are likewise distinct keys.
        /// </summary>
        public const string BillingCoverageTypes = "BillingCoverageTypes";
        public const string BillingCoverageType = "BillingCoverageType";
        public const string BillingCode = "BillingCode";
        public const string CodeSet = "CodeSet";
        public const string ClaimDetail = "ClaimDetail";
        public const string Claims = "Claims";
        public const string BillingErrorCode = "BillingErrorCode";
        public const string CashieringSession = "CashieringSession";
        public const string Provider = "Provider";
        public const string BillingWarnings = "BillingWarnings";
        public const string ClaimError = "ClaimError";
        public const string VisitLocation = "VisitLocation";
        public const string CashieringSummary = "CashieringSummary";
        public const string CashieringDetail = "CashieringDetail";
        public const string ServiceFee = "ServiceFee";
        public const string DentalOperativeSite = "DentalOperativeSite";
        public const string ModeOfExport = "ModeOfExport";
        public const string CptModifier = "CptModifier";
        public const string Drug = "Drug";
        public const string ChargeMaster = "ChargeMaster";
        public const string ReferenceLabLocation = "ReferenceLabLocation";
        public const string PatientUpdate = "PatientUpdate";
        /// <summary>
        /// Same value as ReferenceDataName.ClaimPendingStatus.
        /// </summary>
        public const string ClaimPendingStatus = "ClaimPendingStatus";
        public const string RemotePatientContext = "RemotePatientContext";
        public const string AddHoliday = "AddHoliday";
        public const string PatientLegalDocs = "PatientLegalDocs";
        public const string PatientLegalName = "PatientLegalName";
        public const string PwhType = "PwhType";
        public const string AdvanceDirective = "AdvanceDirective";
        public const string GarralinSchedulingParameters = "GarralinSchedulingParameters";
        public const string ClearCache = "ClearCache";
        public const string CqmActivity = "CqmActivity";
        public const string CqmReportActivity = "CqmReportActivity";
        public const string Taxonomy = "Taxonomy";
        public const string CqmMeasure = "CqmMeasure";
        public const string GenerateCqm = "GenerateCqm";
        public const string RegisterCqmPatients = "RegisterCqmPatients";
        public const string CqmSettings = "CqmSettings";
        public const string CqmProvider = "CqmProvider";
        public const string OrderDialog = "OrderDialog";
        public const string PatientLegalSex = "PatientLegalSex";
        /// <summary>
        /// These two repeat the ReferenceDataName values of the same names.
        /// </summary>
        public const string GenderIdentity = "GenderIdentity";
        public const string SexualOrientation = "SexualOrientation";
    }

    /// <summary>
    /// Names of resource actions. Values match their field names except for SearchAll.
    /// </summary>
    public class ResourceActions
    {
        /// <summary>
        /// The tilde prefix makes "~all" the only value here that is not a plain word, so it cannot
        /// match a field-named action such as "Search".
        /// </summary>
        public const string SearchAll = "~all";
        public const string Search = "Search";
        public const string SearchByDivision = "SearchByDivision";
        public const string GetParameters = "GetParameters";
        public const string GetAccessBlock = "GetAccessBlock";
        public const string GetAlternateResourceById = "GetAlternateResourceById";
        public const string SearchWithObs = "SearchWithObs";
        public const string SearchWithNonObs = "SearchWithNonObs";
        public const string SearchADT = "SearchADT";
        public const string GetActivities = "GetActivities";
    }
}
