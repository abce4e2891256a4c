/*
 * Lists database view and table names that repository code queries: two cashiering entries first,
 * then groups under AG, BDG and BSD comments. ViewNamespace is defined alongside them but, unlike
 * StoreProcedures.Prefix, is not joined to any name here. Each constant is therefore a bare name
 * that callers qualify themselves where needed. As constants, the values are compiled into each
 * caller and need a rebuild there when changed.
 */
namespace Brinotec.Infrastructure.Constants
{
    /// <summary>
    /// List of database view constants the Web API uses
    /// </summary>
    /// <remarks>
    /// Use IQuery.Execute call in repository classes to reference these
    /// </remarks>
    public class Views
    {
        /// <summary>
        /// The default database namespace for all the views
        /// </summary>
        public const string ViewNamespace = "BMW_BSF_VW";

        /// <summary>
        /// These two cashiering names come before any group heading and belong to none of the
        /// commented groups.
        /// </summary>
        public const string AbmCashieringDetailView = "ABM_CASHIERING_DETAIL_VIEW";
        public const string AbmCashieringSessionView = "ABM_CASHIERING_SESSION_VIEW";

        // AG
        public const string AgAlternateResourceView = "AG_ALTERNATE_RESOURCE_VIEW";
        public const string AgBenefitCoordinatorCasesView = "AG_BENEFIT_COORDINATOR_CASES_VIEW";
        public const string AgGuarantorInsurerView = "AG_GUARANTOR_INSURER_VIEW";
        public const string AgInternetAccessQuestionView = "AG_INTERNET_ACCESS_QUESTION_VIEW";
        public const string AgPatientApplicationsView = "AG_PATIENT_APPLICATIONS_VIEW";
        public const string AgPatientBannerView = "AG_PATIENT_BANNER_VIEW";
        public const string AgPatientDemographicsView = "AG_PATIENT_DEMOGRAPHICS_VIEW";
        public const string AgPatientFaceSheetView = "AG_PATIENT_FACE_SHEET_VIEW";
        public const string AgPatientFlagView = "AG_PATIENT_FLAG_VIEW";
        public const string AgPatientOtherLanguagesView = "AG_PATIENT_OTHER_LANGUAGES_VIEW";
        public const string AgPatientProfileView = "AG_PATIENT_PROFILE_VIEW";
        public const string AgPatientSearchView = "AG_PATIENT_SEARCH_VIEW";
        public const string AgPrfAssignmentView = "AG_PRF_ASSIGNMENT_VIEW";
        public const string AgPriorAuthorizationsView = "AG_PRIOR_AUTHORIZATIONS_VIEW";
        public const string AgResourceEligibilityView = "AG_RESOURCE_ELIGIBILITY_VIEW";
        public const string AgSequenceGroupView = "AG_SEQUENCE_GROUP_VIEW";
        public const string AgSequenceView = "AG_SEQUENCE_VIEW";
        /// <summary>
        /// Not every name ends in _VIEW: this one, the location entry below and the two letter
        /// entries break that pattern. Keep them exactly as written, digits included.
        /// </summary>
        public const string AgPatientNotes = "AG_PATIENT_NOTES";
        public const string AgPatientLocationOfHome = "LOCATION_OF_HOME_9000001C9000001_12";
        public const string AgPatientGenderIdentityView = "AG_PATIENT_GENDER_IDENTITY_VIEW";
        public const string AgPatientSexualOrientationView = "AG_PATIENT_SEXUAL_ORIENTATION_VIEW";
        public const string AgPronounsView = "AG_PRONOUNS_VIEW";

        // BDG
        public const string BdgAdmittedPatientsView = "BDG_ADMITTED_PATIENTS_VIEW";
        public const string BdgCurrentAdmissionView = "BDG_CURRENT_ADMISSION_VIEW";
        public const string BdgIncompleteChartStatisticsView = "BDG_INCOMPLETE_CHART_STATISTICS_VIEW";
        public const string BdgIncompleteChartStatusView = "BDG_INCOMPLETE_CHART_STATUS_VIEW";
        public const string BdgIncompleteChartView = "BDG_INCOMPLETE_CHART_VIEW";

        // BSD
        public const string BsdxAppointmentView = "BSDX_APPOINTMENT_VIEW";
        public const string BsdxClinicWorkloadView = "BSDX_CLINIC_WORKLOAD_VIEW";
        public const string BsdxWaitingListView = "BSDX_WAITING_LIST_VIEW";
        public const string BsdxInitialSectionOfLetter = "INITIAL_SECTION_OF_LETTER_407_5C407_52";
        public const string BsdxFinalSectionOfLetter = "FINAL_SECTION_OF_LETTER_407_5C407_53";
    }
}
