/*
 * Declares the reports module for composition and the navigation entry that links the "Reports"
 * item to the view exported as "ReportsView"; the module's Initialize does no work, so loading it
 * registers nothing of its own.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using ModuleExportAttribute = Microsoft.Practices.Prism.MefExtensions.Modularity.ModuleExportAttribute;
using Microsoft.Practices.Prism.Modularity;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Extensions;
using System.Collections.Generic;

namespace Brinotec.Modules.Reports
{
    [ModuleExport(typeof(ReportsModule))]
    public class ReportsModule : IModule
    {
        public void Initialize()
        {
        }
    }

    public class ReportsNavigationItem : IModuleNavigationItem
    {
        public const string ModuleName = "Reports";

        public string Name
        {
            get { return ModuleName; }
        }

        public string NavigationView
        {
            get { return "ReportsView"; }
        }

        public int SortOrder
        {
            get { return 8; }
        }

        /// <summary>
        /// Null rather than an empty list, so the module requests no SignalR hubs.
        /// </summary>
        public List<string> SignalRHubs
        {
            get { return null; }
        }

        /// <summary>
        /// Key presses passed here are ignored.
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
