using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Net;
using System.Windows;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Security;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Regions;
using Telerik.Windows.Controls;

namespace Brinotec.Client
{
    /// <summary>
    /// Composes the client: the start, the client infrastructure and the security module. The other modules are
    /// added after sign-in from the catalog the host serves at /ModuleCatalog.
    /// </summary>
    public class Bootstrapper : MefBootstrapper
    {
        private readonly Uri hostUri;

        public Bootstrapper(Uri hostUri)
        {
            this.hostUri = hostUri;
        }

        protected override void ConfigureAggregateCatalog()
        {
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(Bootstrapper).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(ApplicationContext).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(SecurityModule).Assembly));
        }

        /// <summary>
        /// The modules and the popup service import the container itself. The data and message services read the
        /// host's address and the cookie jar from the application context when they are created, so both are set
        /// before anything else is composed.
        /// </summary>
        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();
            this.Container.ComposeExportedValue(this.Container);

            var context = this.Container.GetExportedValue<ApplicationContext>();
            context.HostUri = this.hostUri;
            context.Cookie = new CookieContainer();
        }

        protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            var mappings = base.ConfigureRegionAdapterMappings();
            mappings.RegisterMapping(typeof(RadTabControl), this.Container.GetExportedValue<RadTabControlRegionAdapter>());
            return mappings;
        }

        protected override DependencyObject CreateShell()
        {
            return this.Container.GetExportedValue<Shell>();
        }

        protected override void InitializeShell()
        {
            Application.Current.MainWindow = (Window)this.Shell;
            Application.Current.MainWindow.Show();
        }

        /// <summary>
        /// The security module, initialized with the others found at start, answers ShellLoadingEvent with the
        /// login view.
        /// </summary>
        protected override void InitializeModules()
        {
            base.InitializeModules();
            this.Container.GetExportedValue<IEventAggregator>().Publish(new ShellLoadingEvent());
        }
    }
}
