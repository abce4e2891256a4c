/*
 * Describes one table-maintenance entry listed under the Registration section. It is labelled
 * "Employers", opens the view named by NavigationView, and is gated by the same rule as the
 * eligibility modifiers entry. Each property returns a constant string.
 */
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.PatientProfile.MaintenanceItems
{
    public class EmployerMaintenanceItem : ITableMaintenanceItem
    {
        public string Name
        {
            get { return "Employers"; }
        }

        public string NavigationView
        {
            get { return "EmployerMaintenanceItemView"; }
        }

        public string Section
        {
            get { return "Registration"; }
        }

        public string RuleName
        {
            get { return "CanConfigureRegistrationAction"; }
        }
    }
}
