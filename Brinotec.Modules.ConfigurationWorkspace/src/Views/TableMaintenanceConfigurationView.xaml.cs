/*
 * Hosts the table maintenance list. It is exported to MEF under the same name that
 * TableMaintenanceConfigurationItem uses as its navigation view, and its data context is set to
 * the imported view model.
 */
namespace Brinotec.Modules.ConfigurationWorkspace.Views {
    [System.ComponentModel.Composition.ExportAttribute("TableMaintenanceConfigurationView")]
    [System.ComponentModel.Composition.PartCreationPolicyAttribute(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [Microsoft.Practices.Prism.Regions.ViewSortHintAttribute("002")]
    public class TableMaintenanceConfigurationView : System.Windows.Controls.UserControl {
        internal System.Windows.DataTemplate TableMaintenanceItemTemplate;
        internal System.Windows.Controls.Grid LayoutRoot;
        internal Xceed.Silverlight.ListBox.ListBox dgTableMaintenanceItems;
        /// <summary>
        /// Guards InitializeComponent so the XAML is loaded only once.
        /// </summary>
        private bool _contentLoaded;
        public TableMaintenanceConfigurationView() {
            InitializeComponent();
            // InitializeComponent must run first because it assigns dgTableMaintenanceItems; the
            // entries are then grouped by their Section property.
            dgTableMaintenanceItems.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("Section"));
        }
        [System.ComponentModel.Composition.ImportAttribute]
        public Brinotec.Modules.ConfigurationWorkspace.ViewModels.TableMaintenanceConfigurationViewModel ViewModel {
            // MEF sets this import after construction, so DataContext is the view model only once
            // composition sets this property.
            set {
                this.DataContext = value;
            }
        }
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/Brinotec.Modules.ConfigurationWorkspace;component/Views/TableMaintenanceConfigurationView.xaml", System.UriKind.Relative));
            this.TableMaintenanceItemTemplate = this.FindName("TableMaintenanceItemTemplate") as System.Windows.DataTemplate;
            this.LayoutRoot = this.FindName("LayoutRoot") as System.Windows.Controls.Grid;
            this.dgTableMaintenanceItems = this.FindName("dgTableMaintenanceItems") as Xceed.Silverlight.ListBox.ListBox;
        }
    }
}
