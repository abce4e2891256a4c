/*
 * Supplies a configuration entry shown as "Clinics", which opens the scheduling configuration view
 * at sort position 1 and is tied to the rule name CanViewSchedulingAction.
 */
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.Scheduling
{
    public class SchedulingConfigurationItem : IConfigurationItem
    {
        public string Name
        {
            get { return "Clinics"; }
        }

        public string NavigationView
        {
            get
            {
                return "SchedulingConfigurationView";
            }
        }

        public int SortOrder
        {
            get { return 1; }
        }

        public string RuleName
        {
            get { return "CanViewSchedulingAction"; }
        }
    }
}
