/*
 * Describes one table-maintenance entry listed under the Registration section. It is labelled
 * "Eligibility Modifiers", opens the view named by NavigationView, and is gated by the
 * CanConfigureRegistrationAction rule. Each property returns a constant string.
 */
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.PatientProfile.MaintenanceItems
{
    public class EligibilityModifiersMaintenanceItem : ITableMaintenanceItem
    {
        public string Name
        {
            get { return "Eligibility Modifiers"; }
        }

        public string NavigationView
        {
            get { return "EligibilityModifiersMaintenanceItemView"; }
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
