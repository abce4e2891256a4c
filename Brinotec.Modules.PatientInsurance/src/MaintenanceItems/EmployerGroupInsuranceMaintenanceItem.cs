/*
 * Describes a table-maintenance entry through fixed values: a display name, the view name to
 * navigate to, and the Registration section. RuleName returns null, so the entry supplies no rule
 * name.
 */
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.PatientInsurance.MaintenanceItems
{
    public class EmployerGroupInsuranceMaintenanceItem : ITableMaintenanceItem
    {
        public string Name
        {
            get { return "Employer Group Insurance"; }
        }

        public string NavigationView
        {
            get { return "EmployerGroupInsuranceMaintenanceItemView"; }
        }

        public string Section
        {
            get { return "Registration"; }
        }

        public string RuleName
        {
            get { return null; }
        }
    }
}
