/*
 * Registers a top-level navigation entry, exported through MEF as an IModuleNavigationItem, that
 * shows under the fixed label "Benefits", opens BenefitsCoordinatorCasesView and is always
 * visible.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure;
using System.Windows.Input;

namespace Brinotec.Modules.PatientInsurance 
{
    /// <summary>
    /// Prism creates this export only after the PatientInsurance module, and WhenAvailable
    /// initializes it as soon as it is available rather than on demand.
    /// </summary>
    [ModuleExport(typeof(IModuleNavigationItem),
        DependsOnModuleNamed="PatientInsurance",
        InitializationMode= Microsoft.Practices.Prism.Modularity.InitializationMode.WhenAvailable)]
    public class BenefitsNavigationItem : IModuleNavigationItem
    {
        public const string ModuleName = "Benefits";

        public string Name
        {
            get { return ModuleName; }
        }

        public string NavigationView
        {
            get { return "BenefitsCoordinatorCasesView"; }
        }

        public int SortOrder
        {
            get { return 2; }
        }

        public List<string> SignalRHubs
        {
            // Null rather than an empty list: this item names no SignalR hubs.
            get { return null; }
        }

        /// <summary>
        /// No shortcut keys are handled, so every key event passes through unchanged.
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
