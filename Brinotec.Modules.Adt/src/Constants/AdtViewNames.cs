/*
 * String keys for the module's views, each value spelled the same as its constant. Code that finds
 * or registers a view by one of these keys compares the string, so renaming a constant is harmless
 * but editing its value breaks every match on the old string.
 */
namespace Brinotec.Modules.Adt.Constants
{
    public class AdtViewNames
    {
        public const string AdtBedGridView = "AdtBedGridView";
        public const string AdtNavigationView = "AdtNavigationView";
        public const string AdtFilterView = "AdtFilterView";
        public const string InactivateBedView = "InactivateBedView";
        public const string ReactivateBedView = "ReactivateBedView";
        public const string AdmitPatientView = "AdmitPatientView";
        public const string TransferBedView = "TransferBedView";
        public const string TransferSpecialtyView = "TransferSpecialtyView";
        public const string TransferProviderView = "TransferProviderView";
        public const string TransferWardView = "TransferWardView";
        public const string DischargePatientView = "DischargePatientView";
        public const string PatientAdmissionDetailView = "PatientAdmissionDetailView";
        /// <summary>
        /// This edit view key is separate from AdtIncompleteChartView below, and the two strings
        /// must stay different.
        /// </summary>
        public const string PatientIncompleteChartEditView = "PatientIncompleteChartEditView";
        public const string AdtIncompleteChartView = "AdtIncompleteChartView";
        public const string AdtListView = "AdtListView";
        public const string AdtDischargeView = "AdtDischargeView";
        public const string AdmissionAndDischargeDashboardView = "AdmissionAndDischargeDashboardView";
    }
}
