/*
 * Declares the Settings entry for the client's module navigation, two entries for the settings
 * list and the Prism module that MEF exports for loading. Each entry is a fixed set of values: a
 * display name, the view name used as a navigation target, a sort key and, for settings entries,
 * an optional rule name that ConfigurationWorkspaceViewModel checks before listing the entry.
 */
namespace Brinotec.Modules.ConfigurationWorkspace {
    public class ConfigurationNavigationItem : Brinotec.Client.Infrastructure.IModuleNavigationItem {
        /// <summary>
        /// ConfigurationWorkspaceViewModel.OnNavigatedTo selects the navigation item with the same
        /// literal "Settings", so the two must stay equal.
        /// </summary>
        public const string ModuleName = "Settings";
        public string Name {
            get {
                return ModuleName;
            }
        }
        public string NavigationView {
            get {
                return "ConfigurationWorkspaceView";
            }
        }
        public int SortOrder {
            get {
                return 7;
            }
        }
        public System.Collections.Generic.List<string> SignalRHubs {
            get {
                return null;
            }
        }
        public void HandleShortcutKeys(System.Windows.Input.KeyEventArgs args) {
        }
        public bool IsVisible {
            get {
                return true;
            }
        }
    }
    [Microsoft.Practices.Prism.MefExtensions.Modularity.ModuleExportAttribute(typeof(ConfigurationWorkspaceModule))]
    public class ConfigurationWorkspaceModule : Microsoft.Practices.Prism.Modularity.IModule {
        public void Initialize() {
            CreateMaps();
        }
        private void CreateMaps() {
        }
    }
    public class SiteParameterConfigurationItem : Brinotec.Client.Infrastructure.IConfigurationItem {
        public string Name {
            get {
                return "Site Parameters";
            }
        }
        public string NavigationView {
            get {
                return "SiteParameterConfigurationView";
            }
        }
        public int SortOrder {
            get {
                // ConfigurationWorkspaceViewModel sorts entries in ascending order, so with 2 for
                // Table Maintenance this entry is listed second.
                return 5;
            }
        }
        public string RuleName {
            get {
                // The entry is listed only when the action catalog allows this rule; a null or
                // empty value, as in TableMaintenanceConfigurationItem, skips the check.
                return "CanViewSupervisorReports";
            }
        }
    }
    public class TableMaintenanceConfigurationItem : Brinotec.Client.Infrastructure.IConfigurationItem {
        public string Name {
            get {
                return "Table Maintenance";
            }
        }
        public string NavigationView {
            get {
                // This must match the view's MEF export name, because selecting this entry
                // navigates the settings region by this string.
                return "TableMaintenanceConfigurationView";
            }
        }
        public int SortOrder {
            get {
                return 2;
            }
        }
        public string RuleName {
            get {
                return null;
            }
        }
    }
}
