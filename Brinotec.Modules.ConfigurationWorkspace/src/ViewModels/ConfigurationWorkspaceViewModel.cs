/*
 * Drives the settings workspace. On initialization it takes the region manager of its navigation
 * scope and passes it to the configuration service. It then sorts the imported settings entries by
 * SortOrder and keeps, in ConfigurationItems, those whose rule the action catalog allows. A
 * selection change navigates the scoped "ConfigurationUseCaseRegion" to the chosen entry's view,
 * so Initialize must run before any selection because it sets ScopedRegionManager.
 */
namespace Brinotec.Modules.ConfigurationWorkspace.ViewModels {
    [System.ComponentModel.Composition.ExportAttribute]
    [System.ComponentModel.Composition.PartCreationPolicyAttribute(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class ConfigurationWorkspaceViewModel : Brinotec.Client.Infrastructure.ViewModel.NavigationAwareViewModel {
        [System.ComponentModel.Composition.ImportAttribute]
        public Brinotec.Client.Infrastructure.Services.IConfigurationWorkspaceService ConfigurationService {
            get;
            set;
        }
        /// <summary>
        /// MEF fills this list, and AllowRecomposition lets the set change after composition, but
        /// only Initialize copies it into ConfigurationItems.
        /// </summary>
        [System.ComponentModel.Composition.ImportManyAttribute(AllowRecomposition = true)]
        public System.Collections.Generic.List<Brinotec.Client.Infrastructure.IConfigurationItem> ImportedConfigurationItems {
            get;
            set;
        }
        public System.Collections.ObjectModel.ObservableCollection<Brinotec.Client.Infrastructure.IConfigurationItem> ConfigurationItems {
            get;
            set;
        }
        public Microsoft.Practices.Prism.Regions.IRegionManager ScopedRegionManager {
            get;
            set;
        }
        public Brinotec.Client.Infrastructure.IConfigurationItem SelectedConfigurationItem {
            get {
                return _selectedConfigurationItem;
            }
            set {
                _selectedConfigurationItem = value;
                RaisePropertyChanged(() => SelectedConfigurationItem);
            }
        }
        public System.Windows.Input.ICommand ConfigurationItemChanged {
            get;
            private set;
        }
        public ConfigurationWorkspaceViewModel() {
            this.ConfigurationItems = new System.Collections.ObjectModel.ObservableCollection<Brinotec.Client.Infrastructure.IConfigurationItem>();
            _logger = NLog.LogManager.GetCurrentClassLogger();
            // The command's parameter type is the list's SelectionChangedEventArgs, so the binding
            // must pass the event args rather than the selected item.
            this.ConfigurationItemChanged = new Microsoft.Practices.Prism.Commands.DelegateCommand<System.Windows.Controls.SelectionChangedEventArgs>(ExecuteConfigurationItemChanged);
        }
        /// <summary>
        /// Returning true makes Prism reuse this instance for every navigation request to the
        /// workspace view.
        /// </summary>
        public override bool IsNavigationTarget(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext) {
            return true;
        }
        public override void Initialize(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext) {
            this.ScopedRegionManager = navigationContext.RegionManager;
            this.ConfigurationService.SetConfigurationRegionManager(this.ScopedRegionManager);
            // List.Sort is not stable, so entries with equal SortOrder may appear in any order;
            // with the shown values 2 and 5, Table Maintenance comes before Site Parameters.
            this.ImportedConfigurationItems.Sort((Brinotec.Client.Infrastructure.IConfigurationItem x, Brinotec.Client.Infrastructure.IConfigurationItem y) => {
                return x.SortOrder.CompareTo(y.SortOrder);
            }
            );
            // Entries are appended to ConfigurationItems, which the constructor leaves empty. An
            // entry with a null or empty RuleName is always kept; any other entry is kept only
            // when CanExecute returns true, as Site Parameters needs for
            // "CanViewSupervisorReports".
            foreach (Brinotec.Client.Infrastructure.IConfigurationItem item in this.ImportedConfigurationItems) {
                if (!string.IsNullOrEmpty(item.RuleName)) {
                    if (base.ActionCatalog.CanExecute(item.RuleName)) {
                        this.ConfigurationItems.Add(item);
                    }
                }
                else {
                    this.ConfigurationItems.Add(item);
                }
            }
        }
        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext) {
            base.OnNavigatedTo(navigationContext);
            // Highlights the Settings navigation entry, matching
            // ConfigurationNavigationItem.ModuleName.
            base.WorkspaceService.SelectNavigationItem("Settings", false);
        }
        private void ExecuteConfigurationItemChanged(System.Windows.Controls.SelectionChangedEventArgs e) {
            // Only the first newly selected item is used; a pure deselection adds nothing and
            // leaves the region as it is. Selecting Table Maintenance navigates to
            // "TableMaintenanceConfigurationView".
            if (e.AddedItems.Count > 0) {
                Brinotec.Client.Infrastructure.IConfigurationItem configItem = e.AddedItems[0] as Brinotec.Client.Infrastructure.IConfigurationItem;
                this.ScopedRegionManager.RequestNavigate("ConfigurationUseCaseRegion", GetConfigurationUri(configItem.NavigationView));
            }
        }
        /// <summary>
        /// Wraps the view name in a relative Uri, the form that Prism region navigation resolves by
        /// view name.
        /// </summary>
        private static System.Uri GetConfigurationUri(string viewName, params object[] args) {
            return new System.Uri(viewName, System.UriKind.Relative);
        }
        private readonly NLog.Logger _logger;
        private Brinotec.Client.Infrastructure.IConfigurationItem _selectedConfigurationItem;
    }
}
