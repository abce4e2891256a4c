/*
 * Code-behind for a waiting-list screen exported to MEF, where the injected view model becomes the
 * binding source. The constructor makes the month picker show month names, and two handlers link
 * mouse actions to the list and the picker.
 */
using System.ComponentModel.Composition;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Constants;
using Telerik.Windows.Controls;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.Windows.Controls.GridView;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("ClinicWaitingListView")]
    public partial class ClinicWaitingListView
    {
        public ClinicWaitingListView()
        {
            InitializeComponent();
            // An en-US culture whose short date pattern is "MMMM" shows only the full month name,
            // so a date in March displays as "March".
            MonthPicker.Culture = new CultureInfo("en-US") { DateTimeFormat = new DateTimeFormatInfo { ShortDatePattern = "MMMM" } };
        }

        [Import]
        public ClinicWaitingListViewModel ViewModel
        {
            set { DataContext = value; }
        }

        private void RadContextMenuOpened(object sender, RoutedEventArgs e)
        {
            // The menu inherits the DataContext of the element it opened on; anything that isn't a
            // ClinicWaitingList leaves the selection alone.
            var clinicWaitingList = ((RadContextMenu)sender).DataContext as ClinicWaitingList;

            if (clinicWaitingList == null)
            {
                return;
            }

            // This keeps the list's selection on the entry the menu was opened for.
            ItemList.SelectedItem = clinicWaitingList;
        }

        private void GridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any left click on the grid opens the month picker's drop-down.
            MonthPicker.IsDropDownOpen = true;
        }
    }
}
