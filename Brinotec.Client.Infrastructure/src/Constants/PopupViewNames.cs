/*
 * Names popup edit views by full namespace-qualified type name, unlike the short names in
 * ViewNames, and spans three modules: PatientInsurance, PatientProfile and Scheduling.
 */
namespace Brinotec.Client.Infrastructure.Constants
{
    public class PopupViewNames
    {
        /// <summary>
        /// Each value repeats a namespace and class name, so it goes stale if that class is moved
        /// or renamed.
        /// </summary>
        public const string ApplicationTypePopupEditView = "Brinotec.Modules.PatientInsurance.Views.ApplicationTypePopupEditView";
        public const string EmployerGroupInsurancePopupEditView = "Brinotec.Modules.PatientInsurance.Views.EmployerGroupInsurancePopupEditView";
        public const string InsurancePopupEditView = "Brinotec.Modules.PatientInsurance.Views.InsurancePopupEditView";
        public const string EmployerPopupEditView = "Brinotec.Modules.PatientProfile.Views.EmployerPopupEditView";
        public const string EligibilityModifiersPopupEditView = "Brinotec.Modules.PatientProfile.Views.EligibilityModifiersPopupEditView";
        public const string AccessTypePopupEditView = "Brinotec.Modules.Scheduling.Views.AccessTypePopupEditView";
    }
}
