namespace Brinotec.Modules.Scheduling.Views {
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using Microsoft.Practices.Prism.Regions;
    using Brinotec.Modules.Scheduling.ViewModels;

    /// <summary>
    /// Synchronize Clinics View
    /// </summary>
    [ExportAttribute("SynchronizeClinicsView")]
    [PartCreationPolicyAttribute(CreationPolicy.NonShared)]
    public partial class SynchronizeClinicsView : UserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronizeClinicsView"/> class.
        /// </summary>
        public SynchronizeClinicsView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// ViewModel for the Synchronize Clinics View.
        /// </summary>
        [ImportAttribute]
        public SynchronizeClinicsViewModel ViewModel {
            // Because the part is NonShared, each resolution creates a new view with its own
            // imported view model as DataContext.
            set {
                this.DataContext = value;
            }
        }
    }
}
