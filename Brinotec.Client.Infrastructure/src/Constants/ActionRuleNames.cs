/*
 * Defines the string identifiers of permission rules that other code checks, one public constant
 * per rule, each value spelled the same as its field name. Because they are const, C# copies each
 * value into every assembly that references it at compile time, so a changed value reaches those
 * assemblies only after they are rebuilt.
 */
namespace Brinotec.Client.Infrastructure.Constants
{
    public class ActionRuleNames
    {
        public const string CanCreateBlock = "CanCreateBlock";
        //Used for the Face Sheet Report button in the patient workspace
        public const string CanViewFacesheetRule = "CanViewFacesheetRule";
        public const string CanAddClinic = "CanAddClinic";
        public const string CanEditClinicAction = "CanEditClinicAction";
        /// <summary>
        /// Unlike its neighbours this value ends in Role rather than Action and has no Can prefix;
        /// callers must use it exactly as spelled.
        /// </summary>
        public const string ReportRole = "ReportRole";
        public const string CanConfigureSchedulingAction = "CanConfigureSchedulingAction";
        public const string CanViewSchedulingAction = "CanViewSchedulingAction";
        public const string CanConfigureRegistrationAction = "CanConfigureRegistrationAction";
        public const string CanRegisterPatientAction = "CanRegisterPatientAction";
        public const string RegistrationViewOnlyAction = "RegistrationViewOnlyAction";
        public const string DeadPatientAction = "DeadPatientAction";
        public const string CanEditPatientAction = "CanEditPatientAction";
        public const string ViewSsnAction = "ViewSsnAction";
        public const string PatientRegisteredOnFacilityAction = "PatientRegisteredOnFacilityAction";
        public const string IsRegistrationSupervisorAction = "IsRegistrationSupervisorAction";
        public const string CanModifyAppointments = "CanModifyAppointments";
        public const string CanOverbookAppointments = "CanOverbookAppointments";
        /// <summary>
        /// A separate identifier from CanOverbookAppointments; holding one of these rule names
        /// implies nothing about the other within this class.
        /// </summary>
        public const string CanMasterOverbookAppointments = "CanMasterOverbookAppointments";
        public const string CanEditWardConfigurationAction = "CanEditWardConfigurationAction";
        public const string CanModifySiDnr = "CanModifySiDnr";
        public const string CanEditIncompleteChart = "CanEditIncompleteChart";
        public const string CanViewSupervisorReports = "CanViewSupervisorReports";
        public const string CanViewClinicalData = "CanViewClinicalData";
        public const string CanPerformAdtActions = "CanPerformAdtActions";
        public const string CanModifyPhrAccess = "CanModifyPhrAccess";
        public const string CanViewPatientRecordFlag = "CanViewPatientRecordFlag";
        public const string CanModifyPatientRecordFlag = "CanModifyPatientRecordFlag";
        public const string CanModifyLocalFlags = "CanModifyLocalFlags";
        /// <summary>
        /// Distinct from CanEditIncompleteChart; the two strings are unrelated constants here, so a
        /// check against one does not cover the other.
        /// </summary>
        public const string CanViewModifyIncompleteChart = "CanViewModifyIncompleteChart";
        public const string CanMonitorCqm = "CanMonitorCqm";
        public const string CanViewCqm = "CanViewCqm";

        public const string CanViewAdminScreen = "CanViewAdminScreen";
        
    }
}
