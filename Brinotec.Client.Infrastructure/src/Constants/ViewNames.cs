/*
 * Lists the string names of views, grouped by regions into navigation views, insurance and
 * demographics popups, settings, eligibility and the face sheet report, followed by an ungrouped
 * tail. Most values equal their field names, but several differ, so code must rely on the value
 * rather than the field name wherever the two are compared. As const fields, the values are
 * compiled into every referencing assembly.
 */
namespace Brinotec.Client.Infrastructure.Constants
{
    public class ViewNames
    {
        #region views for tab/navigation pattern
        
        /// <summary>
        /// Navigation views start here; values are plain names with no namespace, unlike those in
        /// PopupViewNames.
        /// </summary>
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
        /// The value reads BenefitsCoordinatorCasesView, with an s the field name lacks.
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

        public const string WardConfigurationEditView = "WardConfigurationEditView";

        public const string PatientRecordFlagView = "PatientRecordFlagView";

        public const string PatientIncompleteChartView = "PatientIncompleteChartView";

        public const string ModuleSelectorView = "ModuleSelectorView";

        public const string AboutView = "AboutView";

        public const string PatientTabSelectorView = "PatientTabSelectorView";

        #endregion


        #region patient insurance popups

        /// <summary>
        /// Insurance popups: every value here ends in EditView except InsuranceSearchSelectorView.
        /// </summary>
        public const string PrivateInsuranceEditView = "PrivateInsuranceEditView";

        public const string InsuranceSearchSelectorView = "InsuranceSearchSelectorView";

        public const string MedicaidEditView = "MedicaidEditView";

        public const string RailRoadEditView = "RailRoadEditView";

        public const string MedicareEditView = "MedicareEditView";

        public const string WorkmansCompEditView = "WorkmansCompEditView";

        public const string ThirdPartyLiabilityEditView = "ThirdPartyLiabilityEditView";

        public const string GuarantorEditView = "GuarantorEditView";

        /// <summary>
        /// The value is AobRoiEditView, not the field name's casing.
        /// </summary>
        public const string AOBandROIEditView = "AobRoiEditView";

        #endregion


        #region demographics Popups

        /// <summary>
        /// Holds the same string as AddressEditView below, so both fields name one view and cannot
        /// be told apart by value.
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
        /// them name different views.
        /// </summary>
        public const string AddressEditView = "AddressEditView";

        public const string PatientSearchHeaderView = "PatientSearchHeaderView";

        #endregion Demographic Popups


        #region settings Popups

        public const string UserSettingsView = "UserSettingsView";

        #endregion Settings Popups

        
        #region Eligibility
        /// <summary>
        /// Eligibility has three views: the patient view plus separate request and response views.
        /// </summary>
        public const string PatientEligibilityView = "PatientEligibilityView";

        public const string EligibilityRequestView = "EligibilityRequestView";

        public const string EligibilityResponseView = "EligibilityResponseView";

        #endregion Eligibility
        
        #region FaceSheetReport

        /// <summary>
        /// ActionRuleNames.CanViewFacesheetRule is the rule identifier tied to the Face Sheet
        /// Report button.
        /// </summary>
        public const string FaceSheetReportView = "FaceSheetReportView";

        #endregion

        /// <summary>
        /// Entries from here on sit outside any region.
        /// </summary>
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
        /// PatientCqmView, PatientCqmReportingView and CqmView are three distinct names.
        /// </summary>
        public const string PatientCqmReportingView = "PatientCqmReportingView";
        public const string CqmView = "CqmView";

        public const string SogiView = "SogiView";

        public const string SogiEditView = "SogiEditView";

        /// <summary>
        /// The value repeats the field name exactly, spelling included, so lookups must use it as
        /// written.
        /// </summary>
        public const string PrefferedNameEditView = "PrefferedNameEditView";

    }
}
