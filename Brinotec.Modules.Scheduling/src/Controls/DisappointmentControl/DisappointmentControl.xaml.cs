namespace Brinotec.Modules.Scheduling.Controls.DisappointmentControl {
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using Brinotec.Modules.Scheduling.ViewModels;
    using Telerik.Windows;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// Code for Disappointment/NoShow control.
    /// </summary>
    public partial class DisappointmentControl {
        /// <summary>
        /// Importer for the ViewModel.
        /// </summary>
        [Import]
        public DisappointmentControlViewModel ViewModel { get; set; }

        /// <summary>
        /// Initialize the control.
        /// </summary>
        public DisappointmentControl() {
            // The ViewModel import is only a property and is never assigned to DataContext here,
            // so any bindings must reach it some other way.
            InitializeComponent();
        }

        /// <summary>
        /// Handle the Context Menu opening event.
        /// </summary>
        /// <param name="sender">RadContextMenu showing the event.</param>
        /// <param name="e">Event Args.</param>
        private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e) {
            // Right-clicking a row does not select it, so the clicked row is selected here and the
            // menu commands act on the row under the pointer rather than the previous selection.
            var rowSelected = ((RadContextMenu)sender).GetClickedElement<GridViewRow>() as GridViewRow;
            // The cast yields null when the menu opens over something that is not a data row, such
            // as a header or empty space; the selection is then left unchanged.
            if (rowSelected != null) {
                rowSelected.IsSelected = true;
            }
        }
    }
}
