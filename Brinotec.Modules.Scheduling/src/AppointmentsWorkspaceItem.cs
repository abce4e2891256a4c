/*
 * Describes the patient workspace's appointments entry with fixed values: the view to open, the
 * display name and sort position 3.
 */
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.Scheduling
{
    public class AppointmentsWorkspaceItem : IPatientWorkspaceItem
    {
        public string NavigationView
        {
            get { return "PatientAppointmentsView"; }
        }

        public int SortOrder
        {
            get { return 3; }
        }

        public string Name
        {
            get { return "Appointments"; }
        }

        /// <summary>
        /// Both this and Rule return null, so the entry supplies no sub-navigation region and no
        /// rule.
        /// </summary>
        public string SubNavigationRegion
        {
            get { return null; }
        }

        public string Rule
        {
            get { return null; }
        }
    }
}
