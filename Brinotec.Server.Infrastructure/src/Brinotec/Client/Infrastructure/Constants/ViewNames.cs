/*
 * Collects view identifiers as string constants so they can be referenced by symbol rather than
 * literal text. Most values spell their field name exactly, but three differ:
 * BenefitCoordinatorCasesView, AOBandROIEditView and PatientAddressEditView, and the last shares
 * its value with AddressEditView. As with any C# const, each value is copied into referencing code
 * at compile time, so changing one requires rebuilding the assemblies that use it.
 */
namespace Brinotec.Client.Infrastructure.Constants
{
    /// <summary>
    /// The class is not static and has no instance members, so creating an instance gives nothing
    /// beyond the constants reachable through the type name.
    /// </summary>
    public class ViewNames
    {
        public const string VerifyESignatureView = "VerifyESignatureView";
        public const string TribalEditView = "TribalEditView";
        public const string ModifyVerifyCodeView = "ModifyVerifyCodeView";
        public const string BillingWorkspaceView = "BillingWorkspaceView";
        public const string PatientClaimsView = "PatientClaimsView";
        public const string LockView = "LockView";
        public const string ReportsView = "ReportsView";
        public const string LoginView = "LoginView";
        public const string LayoutView = "LayoutView";
        public const string UserDivisionView = "UserDivisionView";
        public const string SchedulingView = "SchedulingView";
        public const string PatientWorkspaceView = "PatientWorkspaceView";
        public const string PatientBannerView = "PatientBannerView";
        public const string PatientPanelView = "PatientPanelView";
        /// <summary>
        /// The value has Benefits with an s while the field has Benefit, so searching the code for
        /// the value text won't find this field name.
        /// </summary>
        public const string BenefitCoordinatorCasesView = "BenefitsCoordinatorCasesView";
        public const string RegisterPatientView = "RegisterPatientView";
        public const string QuickRegisterPatientView = "QuickRegisterPatientView";
        public const string PriorAuthorizationView = "PriorAuthorizationView";
        public const string PatientAdvancedSearchView = "PatientAdvancedSearchView";
        public const string PatientProfileView = "PatientProfileView";
        public const string ConfigurationWorkspaceView = "ConfigurationWorkspaceView";
        public const string PatientWorkspaceReportView = "PatientWorkspaceReportView";
        public const string AdtView = "AdtView";
        public const string PatientMovementsView = "PatientMovementsView";
        public const string WardConfigurationView = "WardConfigurationView";
        /// <summary>
        /// WardConfigurationView and WardConfigurationEditView are distinct values; the same View
        /// and EditView split appears for Family and for Sogi.
        /// </summary>
        public const string WardConfigurationEditView = "WardConfigurationEditView";
        public const string PatientRecordFlagView = "PatientRecordFlagView";
        public const string PatientIncompleteChartView = "PatientIncompleteChartView";
        public const string ModuleSelectorView = "ModuleSelectorView";
        public const string AboutView = "AboutView";
        public const string PatientTabSelectorView = "PatientTabSelectorView";
        public const string PrivateInsuranceEditView = "PrivateInsuranceEditView";
        public const string InsuranceSearchSelectorView = "InsuranceSearchSelectorView";
        public const string MedicaidEditView = "MedicaidEditView";
        public const string RailRoadEditView = "RailRoadEditView";
        public const string MedicareEditView = "MedicareEditView";
        public const string WorkmansCompEditView = "WorkmansCompEditView";
        public const string ThirdPartyLiabilityEditView = "ThirdPartyLiabilityEditView";
        public const string GuarantorEditView = "GuarantorEditView";
        /// <summary>
        /// The value abbreviates the field name in mixed case as AobRoiEditView, so any
        /// case-sensitive comparison against it needs that exact casing.
        /// </summary>
        public const string AOBandROIEditView = "AobRoiEditView";
        /// <summary>
        /// Holds the same text as AddressEditView, so the two constants are interchangeable and
        /// nothing keyed on the value can tell which of them was used.
        /// </summary>
        public const string PatientAddressEditView = "AddressEditView";
        public const string PersonalDetailEditView = "PersonalDetailEditView";
        public const string EmergencyContactEditView = "EmergencyContactEditView";
        public const string FamilyEditView = "FamilyEditView";
        public const string InternetAccessEditView = "InternetAccessEditView";
        public const string MigrantEditView = "MigrantEditView";
        public const string LanguagesEditView = "LanguagesEditView";
        /// <summary>
        /// Duplicates the value of PatientAddressEditView; changing one without the other makes
        /// them diverge.
        /// </summary>
        public const string AddressEditView = "AddressEditView";
        public const string PatientSearchHeaderView = "PatientSearchHeaderView";
        public const string UserSettingsView = "UserSettingsView";
        public const string PatientEligibilityView = "PatientEligibilityView";
        public const string EligibilityRequestView = "EligibilityRequestView";
        public const string EligibilityResponseView = "EligibilityResponseView";
        public const string FaceSheetReportView = "FaceSheetReportView";
        public const string ChartDeficiencyMaintenanceItemEditView = "ChartDeficiencyMaintenanceItemEditView";
        public const string AddAliasView = "AddAliasView";
        public const string AddAdvanceDirectiveView = "AddAdvanceDirectiveView";
        public const string AddLegalNameView = "AddLegalNameView";
        public const string AddOtherTribeView = "AddOtherTribeView";
        public const string AddressHistoryView = "AddressHistoryView";
        public const string AliasLegalNamesView = "AliasLegalNamesView";
        public const string DeathInfoEditView = "DeathInfoEditView";
        public const string FamilyView = "FamilyView";
        public const string PatientCqmView = "PatientCqmView";
        /// <summary>
        /// PatientCqmView, PatientCqmReportingView and CqmView are three separate values despite
        /// the shared Cqm stem.
        /// </summary>
        public const string PatientCqmReportingView = "PatientCqmReportingView";
        public const string CqmView = "CqmView";
        public const string SogiView = "SogiView";
        public const string SogiEditView = "SogiEditView";
        /// <summary>
        /// The value matches its field spelling exactly, as the PatientPrefferedName parameter
        /// constant does.
        /// </summary>
        public const string PrefferedNameEditView = "PrefferedNameEditView";
    }
}
