using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.PatientInsurance.MaintenanceItems
{
    /// <summary>
    /// Describes a table-maintenance entry through fixed values: a display name, the Registration
    /// section and the view name to navigate to. RuleName returns a non-null rule name, unlike
    /// entries that return null.
    /// </summary>
    public class InsuranceMaintenanceItem : ITableMaintenanceItem
    {
        public string Name
        {
            get { return "Insurers"; }
        }

        public string Section
        {
            get { return "Registration"; }
        }

        public string NavigationView
        {
            get { return "InsuranceMaintenanceItemView"; }
        }

        public string RuleName
        {
            get { return "CanConfigureRegistrationAction"; }
        }
    }
}
