/*
 * Holds the resource-name strings as public members of one class. Every value is spelled exactly
 * like its member name except PatientApplications, and that makes all values distinct; a new entry
 * keeps this true only if its string matches no existing one. All members except
 * RoomBedDescription are const, and C# copies a const value into each assembly that uses it at
 * compile time, so a changed value reaches another assembly only after that assembly is rebuilt.
 */
namespace Brinotec.Infrastructure
{
	public class ResourceNames
	{
    /// <summary>
    /// The entries follow no alphabetical order, so search the whole class before adding a name; a
    /// second member carrying an existing string would compile, yet any code matching on the value
    /// could not tell the two apart.
    /// </summary>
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
		public const string PatientDemographics =  "PatientDemographics";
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
		/// The value is the singular "PatientApplication" while the member name is plural, so text
		/// that must match it uses the singular form, and renaming the member leaves the string as
		/// it is.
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
        /// <summary>
        /// Unlike its neighbours, this is a writable static field, not a const: its value is read
        /// at run time, any code can reassign it, and it cannot stand where C# requires a constant,
        /// such as a case label or an attribute argument.
        /// </summary>
        public static string RoomBedDescription = "RoomBedDescription";
        public const string RoomBed = "RoomBed";
        public const string WardsWhichCanAssign = "WardsWhichCanAssign";
        public const string InpatientAdmission = "InpatientAdmission";
        /// <summary>
        /// The value spells Roombed with a lower-case b, while RoomBed above capitalises it; any
        /// case-sensitive comparison treats the two as written.
        /// </summary>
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
        /// LocalFlag and LocalFlags differ only by a trailing s. So do the pairs InpatientAdmission
        /// and InpatientAdmissions, PatientPrfAssignment and PatientPrfAssignments, ChartDeficiency
        /// and ChartDeficiencies, and BillingCoverageType and BillingCoverageTypes. Each member of
        /// a pair is its own distinct string and can never stand in for the other.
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
        public const string GenderIdentity = "GenderIdentity";
        /// <summary>
        /// The class holds only these constants and the one static field, so appending a name
        /// changes no existing value and needs no other edit here.
        /// </summary>
        public const string SexualOrientation = "SexualOrientation";

		}
}
