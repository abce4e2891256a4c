/*
 * Describes the "Prior Auths" entry in the host's module navigation through IModuleNavigationItem,
 * giving its display name, the view name "PriorAuthorizationView" and a fixed sort position of 3.
 * It registers no SignalR hubs and ignores shortcut keys. Every member returns a constant, so the
 * entry stays visible and never changes.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.PatientInsurance
{
    public class PriorAuthsNavigationItem : IModuleNavigationItem
    {
        #region IModuleNavigationItem Members

        public const string ModuleName = "Prior Auths";

        public string Name
        {
            get { return ModuleName; }
        }

        public string NavigationView
        {
            get { return "PriorAuthorizationView"; }
        }

        #endregion

        #region IModuleNavigationItem Members


        public int SortOrder
        {
            get { return 3; }
        }

        #endregion

        #region IModuleNavigationItem Members


        public List<string> SignalRHubs
        {
            // Returns null rather than an empty list, so any consumer enumerating the hubs must
            // check for null first.
            get { return null; }
        }

     
        #endregion

        #region IModuleNavigationItem Members

        /// <summary>
        /// Left empty, so key presses routed here have no effect.
        /// </summary>
        public void HandleShortcutKeys(KeyEventArgs args)
        {
        }

        #endregion

        #region IModuleNavigationItem Members

        public bool IsVisible
        {
            get { return true; }
        }

        #endregion
    }
}
