/*
 * Appointment grid exported to MEF and bound to an injected view model; its context-menu handler
 * moves the selection to the row that was right-clicked.
 */
using System.Windows;
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("ResourceAppointmentsView")]
    public partial class ResourceAppointmentsView
    {
        public ResourceAppointmentsView()
        {
            InitializeComponent();
        }

        [Import]
        public ResourceAppointmentsViewModel ViewModel
        {
            set { DataContext = value; }
        }

        private void RadContextMenuOpening(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            //This context menu event handler allows selection
            var row = ((RadContextMenu)sender).GetClickedElement<GridViewRow>();

            // Null when the menu opens outside a row, such as on a header or empty space, in which
            // case the selection stays as it was.
            if (row != null)
            {
                row.IsSelected = true;
            }            
        }
    }
}
