/*
 * Describes one table-maintenance entry listed under the Registration section. It is labelled
 * "Category II (Local Flag)" and opens the view named by NavigationView. Unlike the other
 * Registration entries here, it is gated by its own CanModifyLocalFlags rule.
 */
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.PatientProfile.MaintenanceItems
{
    public class PrfLocalFlagMaintenanceItem : ITableMaintenanceItem
    {
        public string Name
        {
            get { return "Category II (Local Flag)"; }
        }

        public string NavigationView
        {
            get { return "PrfLocalFlagMaintenanceItemView"; }
        }

        public string Section
        {
            get { return "Registration"; }
        }

        public string RuleName
        {
            get { return "CanModifyLocalFlags"; }
        }
    }
}
