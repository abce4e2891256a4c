/*
 * View model for the about window. It supplies an Escape-key command and a cancel command that
 * both close the popup, and a report service address derived from the host URI. It also exposes
 * lists read on demand from the current user and the Prism module catalog. Each list property
 * builds a new List on every get, so callers see the catalog as it stands at that moment.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Modularity;
using Brinotec.Client.Infrastructure.ViewModel;
using Telerik.Reporting.Service;
using Telerik.ReportViewer.Silverlight;
using System;
using System.Windows;


namespace Brinotec.Client.Infrastructure.About
{
    /// <summary>
    /// NonShared gives every import its own instance, so each about window gets its own view model.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AboutViewModel : PopupViewModel
    {
        [Import]
        public IModuleCatalog Catalog { get; set; }

        [Import]
        public IReportServiceClientFactory ReportServiceClient { get; set; }

        public AboutViewModel()
        {

            // Keys other than Escape are ignored; Escape closes the popup exactly as the cancel
            // command does.
            KeyDownCommand = new DelegateCommand<KeyEventArgs>(ExecuteKeyDownCommand);
            CancelCommand = new DelegateCommand(ExecuteCancel);
            // Starts empty, and nothing in this class adds items.
            ReportingExtensions = new ObservableCollection<ExtensionInfo>();
        }

        public ObservableCollection<ExtensionInfo> ReportingExtensions { get; set; }

        private void ExecuteKeyDownCommand(KeyEventArgs args)
        {
            if (args.Key == Key.Escape) ExecuteCancel();
        }

        public void ExecuteCancel()
        {
            PopupUseCaseService.CloseChildUseCase(this);
        }


        /// <summary>
        /// Builds the report service address by replacing the xap path segment of the host URI. For
        /// example, ".../ClientBin/Brinotec.Client.xap" becomes ".../ReportService1.svc". If the
        /// segment is absent, the URI is left unchanged. With no host source, the result is null.
        /// </summary>
        public Uri ServerPath
        {
            get
            {
                return Application.Current.Host.Source != null 
                           ? new Uri(Application.Current.Host.Source.AbsoluteUri.Replace("ClientBin/Brinotec.Client.xap", "ReportService1.svc"), UriKind.Absolute) 
                           : null;
            }
        }        

        public ICommand KeyDownCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public List<string> UserRoles
        {
            get { return AppContext.CurrentUser.Roles; }
        }

        public List<string> LoadedApplications
        {
            get
            {
                // Skips modules without a Ref; the view splits each Ref on dots and shows its
                // third segment.
                return Catalog.Modules.Where(x => x.Ref != null).Select(x => x.Ref).ToList();
            }
        }

        public List<string> LoadedModules
        {
            // Has one entry per catalog module, including modules without a Ref, so this list can
            // be longer than LoadedApplications.
            get { return Catalog.Modules.Select(x => x.ModuleType).ToList(); }
        }

        public List<string> LoadedAssemblies
        {
            // Full names cover every assembly loaded into the current application domain, not just
            // catalog modules.
            get { return AppDomain.CurrentDomain.GetAssemblies().Select(x => x.FullName).ToList(); }
        }
    }
}
