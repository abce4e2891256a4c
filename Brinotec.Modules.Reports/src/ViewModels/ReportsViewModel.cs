/*
 * Lists the reports the current user may open and hands the chosen one to the viewer. Report items
 * stream in from the data query service and are kept when they carry no roles, or when the
 * ReportRole rule finds one of them among the user's roles. One shared instance serves both the
 * list view and IReportSelector, so the item recorded on click is the one the viewer reads back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.Services;
using System.Reactive.Linq;
using Microsoft.Practices.Prism;

namespace Brinotec.Modules.Reports.ViewModels
{
    [Export(typeof(ReportsViewModel))]
    [Export(typeof(IReportSelector))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ReportsViewModel : NavigationControlViewModel, IReportSelector
    {
        private ObservableCollection<ReportItem> reportItems;
        public IRegionManager ScopedRegionManager { get; set; }

        public ReportsViewModel()
        {
            ReportItems = new ObservableCollection<ReportItem>();

            OpenReportItemCommand = new DelegateCommand<object>(OnOpenReportItemCommand);
        }

        public ObservableCollection<ReportItem> ReportItems
        {
            get{ return reportItems; }
            set
            {
                reportItems = value;
                RaisePropertyChanged(() => ReportItems);
            }
        }

        public ICommand OpenReportItemCommand { get; private set; }

        private void OnOpenReportItemCommand(object obj)
        {
            if (obj == null)
                return;

            // The command parameter is expected to be a ReportItem; its ReportName and Name travel
            // to the viewer use case as query parameters.
            var paramters = new UriQuery { {"ReportName",((ReportItem)obj).ReportName}, { "ReportTitle", ((ReportItem)obj).Name } };
            // Recorded before the use case is opened, because the viewer fetches it through
            // GetSelectedReportItem when navigated to.
            SelectedReportItem = obj as ReportItem;
            WorkspaceService.OpenApplicationUseCase("ReportsViewer",paramters);
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            DataQueryService.GetDataItems<ReportItem>("Reports")
                .Subscribe(rep =>
                               {
                                   // Reports without a role list are shown to everyone; otherwise
                                   // the "ReportRole" action, whose name matches
                                   // ReportRole.ActionName, decides.
                                   if (rep.Roles != null)
                                   {
                                       if (ActionCatalog.CanExecute("ReportRole", rep.Roles))
                                           ReportItems.Add(rep);
                                   }
                                   else
                                   {
                                       ReportItems.Add(rep);
                                   }
                               });
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets every navigation to this view reuse the same instance.
            return true;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            WorkspaceService.SelectNavigationItem("Reports");
        }

        public override void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Leaving the list is never blocked.
            continuationCallback(true);
        }

        private ReportItem SelectedReportItem { get; set; }
        public ReportItem GetSelectedReportItem()
        {
            return this.SelectedReportItem;
        }
    }

    [Export]
    public class ReportRole : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "ReportRole"; }
        }

        public bool CanExecute(params object[] flags)
        {
            // A single list passed through params arrives as flags[0]; missing flags, or a first
            // argument that is not a List<string>, leave roles null and yield false.
            var roles = flags != null && flags.Length > 0 ? flags[0] as List<string> : null;

            if (roles != null)
                foreach (var role in roles)
                {
                    // One match is enough: for roles Admin and Billing, a user holding Billing
                    // returns true, while an empty list returns false.
                    if (AppContext.CurrentUser.Roles.Contains(role))
                        return true;
                }

            return false;
        }
    }
}
