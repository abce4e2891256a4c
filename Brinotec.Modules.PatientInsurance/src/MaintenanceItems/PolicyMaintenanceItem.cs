/*
 * Holds a fixed display name, a navigation view name and a null rule name. The class implements no
 * interface and has no Section property.
 */
namespace Brinotec.Modules.PatientInsurance.MaintenanceItems
{
    public class PolicyMaintenanceItem
    {
        public string Name
        {
            get { return "Private Insurance Policy"; }
        }

        public string NavigationView
        {
            get { return "PolicyMaintenanceItemView"; }
        }

        public string RuleName
        {
            get { return null; }
        }
    }
}
