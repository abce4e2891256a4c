/*
 * Builds the list of site parameter entries shown to the user and opens the one the user picks.
 * Each navigation to the view rebuilds TableMaintenanceItems from the MEF-imported entries:
 * entries whose rule the action catalog rejects are dropped, and the rest are sorted by Name and
 * placed in a new observable collection. Picking an entry runs ViewMaintenanceItemCommand, which
 * opens the entry's view through the base WorkspaceService.
 */
using System.Linq;

namespace Brinotec.Modules.ConfigurationWorkspace.ViewModels {
    [System.ComponentModel.Composition.ExportAttribute]
    public class SiteParameterConfigurationViewModel : Brinotec.Client.Infrastructure.ViewModel.NavigationAwareViewModel {
        /// <summary>
        /// MEF imports these entries, and OnNavigatedTo derives the displayed list from them on
        /// every navigation.
        /// </summary>
        [System.ComponentModel.Composition.ImportManyAttribute(AllowRecomposition = true)]
        public System.Collections.ObjectModel.ObservableCollection<Brinotec.Client.Infrastructure.ISiteParameterItem> TableMaintenanceItemsUnfiltered;
        [System.ComponentModel.Composition.ImportAttribute]
        public Brinotec.Client.Infrastructure.Services.IConfigurationWorkspaceService ConfigurationWorkspaceService {
            get;
            set;
        }
        public SiteParameterConfigurationViewModel() {
            this.ViewMaintenanceItemCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<Brinotec.Client.Infrastructure.ISiteParameterItem>(OnViewMaintenanceItem);
            // Sets the default page size for the bound list; setting it raises change
            // notification, as TableMaintenanceItems does.
            this.PageSize = 20;
        }
        public System.Collections.ObjectModel.ObservableCollection<Brinotec.Client.Infrastructure.ISiteParameterItem> TableMaintenanceItems {
            get {
                return tableMaintenanceItems;
            }
            set {
                // Because the whole collection is replaced rather than edited, repeated
                // navigations start fresh instead of adding the same entries again.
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
        /// A null item, such as a command fired with no selection, is ignored. The item's
        /// NavigationView goes to OpenApplicationUseCase with no further arguments.
        /// </summary>
        private void OnViewMaintenanceItem(Brinotec.Client.Infrastructure.ISiteParameterItem item) {
            if (item != null) {
                base.WorkspaceService.OpenApplicationUseCase(item.NavigationView, null, null);
            }
        }
        /// <summary>
        /// Always true, so Prism reuses this instance and rebuilds its list on each visit.
        /// </summary>
        public override bool IsNavigationTarget(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext) {
            return true;
        }
        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext) {
            base.OnNavigatedTo(navigationContext);
            // An entry with a null or empty RuleName is always kept; any other entry is kept only
            // if CanExecute allows its rule. The orderby is stable and uses the default string
            // comparison, so entries "Beta" and "Alpha", both kept, end up as Alpha then Beta.
            var list = new System.Collections.Generic.List<Brinotec.Client.Infrastructure.ISiteParameterItem>(); foreach (Brinotec.Client.Infrastructure.ISiteParameterItem item in this.TableMaintenanceItemsUnfiltered) { if (!string.IsNullOrEmpty(item.RuleName)) { if (base.ActionCatalog.CanExecute(item.RuleName)) { list.Add(item); } } else { list.Add(item); } }; list = (from x in list
                                                                                                                                                                                                                                   orderby x.Name
                                                                                                                                                                                                                                   select x).ToList(); this.TableMaintenanceItems = new System.Collections.ObjectModel.ObservableCollection<Brinotec.Client.Infrastructure.ISiteParameterItem>(list);
        }
        private System.Collections.ObjectModel.ObservableCollection<Brinotec.Client.Infrastructure.ISiteParameterItem> tableMaintenanceItems;
        private int pageSize;
    }
}
