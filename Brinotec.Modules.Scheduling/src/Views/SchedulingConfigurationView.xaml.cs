namespace Brinotec.Modules.Scheduling.Views {
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using Microsoft.Practices.Prism.Regions;
    using Brinotec.Modules.Scheduling.ViewModels;

    /// <summary>
    /// View for Scheduling Configuration.
    /// </summary>
    [ExportAttribute("SchedulingConfigurationView")]
    [PartCreationPolicyAttribute(CreationPolicy.Shared)]
    [ViewSortHint("001")]
    public partial class SchedulingConfigurationView : UserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulingConfigurationView"/> class.
        /// </summary>
        public SchedulingConfigurationView() {
            // Loads the XAML before MEF sets the view model, so the named elements exist once the
            // DataContext is applied.
            this.InitializeComponent();
        }

        /// <summary>
        /// ViewModel for Scheduling Configuration.
        /// </summary>
        [ImportAttribute]
        public SchedulingConfigurationViewModel ViewModel {
            // Being a shared part, this view and the view model it binds are one instance for the
            // container, so its state persists across navigations.
            set {
                this.DataContext = value;
            }
        }
    }
}
