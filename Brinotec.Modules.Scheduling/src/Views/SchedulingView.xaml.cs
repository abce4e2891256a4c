namespace Brinotec.Modules.Scheduling.Views {
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using Brinotec.Modules.Scheduling.ViewModels;

    /// <summary>
    /// Code for SchedulingView.
    /// </summary>
    [ExportAttribute("SchedulingView")]
    public partial class SchedulingView : UserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulingView"/> class.
        /// </summary>
        public SchedulingView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// ViewModel for the SchedulingView.
        /// </summary>
        [ImportAttribute]
        public SchedulingViewModel ViewModel {
            // Bindings resolve against the imported view model only after MEF sets it, which
            // happens after the constructor has run.
            set {
                this.DataContext = value;
            }
        }
    }
}
