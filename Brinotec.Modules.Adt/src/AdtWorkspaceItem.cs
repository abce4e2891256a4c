#region Imports

using Brinotec.Client.Infrastructure;

#endregion

namespace Brinotec.Modules.Adt
{
    /// <summary>
    ///   Workspace item for the ADT Module
    /// </summary>
    public class AdtWorkspaceItem : IPatientWorkspaceItem
    {
        #region IPatientWorkspaceItem Members

        /// <summary>
        ///   Gets the view to be navigated to when the PatientWorkspaceItem is selected.
        /// </summary>
        public string NavigationView
        {
            // Must match the registered view name exactly, or selecting the tab finds no view.
            get { return "PatientAdtView"; }
        }

        /// <summary>
        ///   Gets the SortOrder
        /// </summary>
        public int SortOrder
        {
            // Orders this tab among the other patient workspace tabs; the main navigation entry
            // uses 5 separately.
            get { return 4; }
        }

        /// <summary>
        ///   Gets the name of the tab that should be displayed on the workspace
        /// </summary>
        public string Name
        {
            get { return "ADT"; }
        }

        /// <summary>
        ///   Gets the name of any context specific sub regions which should be used when have data specific to a region
        ///   Primary application for this will be within tabs where date specific sub navigation is needed for a tabcontent
        ///   region
        /// </summary>
        public string SubNavigationRegion
        {
            // Empty string means this tab has no context-specific sub navigation region.
            get { return string.Empty; }
        }

        /// <summary>
        ///   Gets the name of the rule to use to check if the workspace item should be displayed.
        ///   If none is needed a value of empty string should be supplied
        /// </summary>
        public string Rule
        {
            // Only users who pass this rule see the tab, keeping clinical data from users not
            // allowed to view it.
            get { return "CanViewClinicalData"; }
        }

        #endregion
    }
}
