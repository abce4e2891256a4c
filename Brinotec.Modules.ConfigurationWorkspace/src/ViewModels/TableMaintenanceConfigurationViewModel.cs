/*
 * Lists the table maintenance entries the user may open and navigates the settings use-case region
 * to the chosen one. OnNavigatedTo filters the MEF-imported entries by their rule through the
 * action catalog, orders them by Name and replaces TableMaintenanceItems with the result, so each
 * visit reflects the current catalog. Opening an entry goes through the configuration workspace
 * service, which needs its region manager set beforehand.
 */
using System.Linq;

namespace Brinotec.Modules.ConfigurationWorkspace.ViewModels {
    [System.ComponentModel.Composition.ExportAttribute]
    public class TableMaintenanceConfigurationViewModel : Brinotec.Client.Infrastructure.ViewModel.NavigationAwareViewModel {
        /// <summary>
        /// AllowRecomposition lets MEF change this set later; the displayed list picks up such
        /// changes only on the next navigation.
        /// </summary>
        [System.ComponentModel.Composition.ImportManyAttribute(AllowRecomposition = true)]
        public System.Collections.ObjectModel.ObservableCollection<Brinotec.Client.Infrastructure.ITableMaintenanceItem> TableMaintenanceItemsUnfiltered;
        [System.ComponentModel.Composition.ImportAttribute]
        public Brinotec.Client.Infrastructure.Services.IConfigurationWorkspaceService ConfigurationWorkspaceService {
            get;
            set;
        }
        public TableMaintenanceConfigurationViewModel() {
            this.ViewMaintenanceItemCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<Brinotec.Client.Infrastructure.ITableMaintenanceItem>(OnViewMaintenanceItem);
            // Starts at 20 entries per page; the setter raises PropertyChanged so a binding can
            // follow later changes.
            this.PageSize = 20;
        }
        public System.Collections.ObjectModel.ObservableCollection<Brinotec.Client.Infrastructure.ITableMaintenanceItem> TableMaintenanceItems {
            get {
                return tableMaintenanceItems;
            }
            set {
                tableMaintenanceItems = value;
                RaisePropertyChanged(() => TableMaintenanceItems);
            }
        }
        public int PageSize {
            get {
                return pageSize;
            }
            set {
                pageSize = value;
                RaisePropertyChanged(() => PageSize);
            }
        }
        public System.Windows.Input.ICommand ViewMaintenanceItemCommand {
            get;
            set;
        }
        /// <summary>
        /// A null item is ignored. Any other item navigates "ConfigurationUseCaseRegion" to its
        /// NavigationView with an empty callback, so the navigation result is discarded, and with a
        /// null query that the service replaces with a new UriQuery.
        /// </summary>
        private void OnViewMaintenanceItem(Brinotec.Client.Infrastructure.ITableMaintenanceItem item) {
            if (item != null) {
                ConfigurationWorkspaceService.OpenConfigurationUseCase(item.NavigationView, result => { }, null);
            }
        }
        /// <summary>
        /// Always true, so Prism keeps reusing this instance and OnNavigatedTo runs on it again for
        /// each visit.
        /// </summary>
        public override bool IsNavigationTarget(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext) {
            return true;
        }
        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext) {
            base.OnNavigatedTo(navigationContext);
            // Entries without a RuleName skip the permission check; the rest need CanExecute to
            // return true. The result is sorted by Name and wrapped in a new collection, so the
            // setter raises a single change for the whole list.
            var list = new System.Collections.Generic.List<Brinotec.Client.Infrastructure.ITableMaintenanceItem>(); foreach (Brinotec.Client.Infrastructure.ITableMaintenanceItem item in this.TableMaintenanceItemsUnfiltered) { if (!string.IsNullOrEmpty(item.RuleName)) { if (base.ActionCatalog.CanExecute(item.RuleName)) { list.Add(item); } } else { list.Add(item); } }; list = (from x in list
                                                                                                                                                                                                                                 orderby x.Name
                                                                                                                                                                                                                                 select x).ToList(); this.TableMaintenanceItems = new System.Collections.ObjectModel.ObservableCollection<Brinotec.Client.Infrastructure.ITableMaintenanceItem>(list);
        }
        private System.Collections.ObjectModel.ObservableCollection<Brinotec.Client.Infrastructure.ITableMaintenanceItem> tableMaintenanceItems;
        private int pageSize;
    }
}
