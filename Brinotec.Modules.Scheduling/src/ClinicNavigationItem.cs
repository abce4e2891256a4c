/*
 * Describes the scheduling module's navigation entry with constant values: its name, the view to
 * open, sort position 4, a visibility flag that is always true, and two SignalR hub names.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.Scheduling
{
    public class ClinicNavigationItem : IModuleNavigationItem
    {
        public const string ModuleName = "Scheduling";

        public string Name
        {
            get { return ModuleName; }
        }

        public string NavigationView
        {
            get { return "SchedulingView"; }
        }

        public int SortOrder
        {
            get { return 4; }
        }

        /// <summary>
        /// A new list is built on each read, so changes a caller makes to it do not persist.
        /// </summary>
        public List<string> SignalRHubs
        {
            get { return new List<string> { "AccessBlockHub", "AppointmentsHub" }; }
        }

        /// <summary>
        /// Empty on purpose in effect: no key press triggers any action in this module.
        /// </summary>
        public void HandleShortcutKeys(KeyEventArgs args)
        {

        }

        public bool IsVisible
        {
            get { return true; }
        }
    }
}
