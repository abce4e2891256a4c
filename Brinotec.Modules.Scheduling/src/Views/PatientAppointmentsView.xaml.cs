namespace Brinotec.Modules.Scheduling.Views {
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using Microsoft.Practices.Prism.Regions;
    using Brinotec.Modules.Scheduling.ViewModels;
    using Telerik.Windows;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// View to show and manipulate appointments.
    /// </summary>
    [ExportAttribute("PatientAppointmentsView")]
    [PartCreationPolicyAttribute(CreationPolicy.NonShared)]
    [ViewSortHint("003")]
    public partial class PatientAppointmentsView : UserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="PatientAppointmentsView"/> class.
        /// </summary>
        public PatientAppointmentsView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// ViewModel.
        /// </summary>
        [ImportAttribute]
        public PatientAppointmentsViewModel ViewModel {
            // The view model is only ever set and never read back; MEF injects it after
            // construction, so bindings resolve once the DataContext changes.
            set {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Context menu is opening.
        /// </summary>
        /// <param name="sender">Control that opened.</param>
        /// <param name="e">Arguements for event.</param>
        private void RadContextMenuOpening(object sender, RadRoutedEventArgs e) {
            // The clicked row is selected before the menu shows, so commands that work on the
            // selected appointment target the row the user right-clicked.
            var rowSelected = ((RadContextMenu)sender).GetClickedElement<GridViewRow>();
            // The cast gives null when the click is over a header or empty grid area; in that case
            // the existing selection is kept.
            if (rowSelected != null) {
                rowSelected.IsSelected = true;
            }
        }
    }
}
