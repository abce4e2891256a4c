/*
 * Sends the shell to the login screen at startup. When the module is initialized it subscribes to
 * the shell loading event; on that event, delivered on the UI thread, it asks the region manager
 * to navigate the shell layout region to the view exported as "LoginView". Composition fills both
 * imports before Initialize is called.
 */
using Microsoft.Practices.Prism.Modularity;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Brinotec.Client.Infrastructure.Events;
using GalaSoft.MvvmLight.Command;
using Brinotec.Client.Infrastructure.Extensions;

namespace Brinotec.Security
{
    /// <summary>
    /// Registers under the name "Brinotec.Security" so Prism's module catalog can find and
    /// initialize it; renaming the string breaks catalog lookups.
    /// </summary>
    [ModuleExport("Brinotec.Security", typeof(SecurityModule))]
    public class SecurityModule : IModule
    {
        [Import]
        public IRegionManager RegionManager;

        [Import]
        public IEventAggregator EventAggregator { get; set; }

        public void Initialize()
        {
            // The false argument keeps only a weak reference to the handler, and the null filter
            // lets every published event through, so each event navigates again.
            EventAggregator.Subscribe<ShellLoadingEvent>(OnShellLoadedEvent, ThreadOption.UIThread, false, null);
        }

        public void OnShellLoadedEvent(ShellLoadingEvent shellLoadedEvent)
        {
            RegionManager.RequestNavigate("ShellLayoutRegion", new System.Uri("LoginView", System.UriKind.Relative));
        }
    }
}
