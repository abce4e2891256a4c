/*
 * Code-behind for a RadWindow: MEF builds one instance per request and injects its view model as
 * DataContext, while three expander handlers make expanding one expander collapse the others.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows;

namespace Brinotec.Modules.Scheduling.Views
{
    /// <summary>
    /// The scheduling interface.
    /// </summary>
    [Export("ScheduleAppointmentView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ScheduleAppointmentView : RadWindow
    {
        public ScheduleAppointmentView()
        {
            InitializeComponent();
        }

        [Import]
        public ScheduleAppointmentViewModel ViewModel
        {
            set { DataContext = value; }
        }

        /// <summary>
        /// The three handlers mirror each other, each closing the two expanders it is not attached
        /// to by name; keep them in step when renaming or adding expanders in XAML.
        /// </summary>
        private void NoShowExpander_Expanded(object sender, RadRoutedEventArgs e)
        {
            FutureAppExpander.IsExpanded = false;
            PatientAppExpander.IsExpanded = false;
        }

        private void FutureAppExpander_Expanded(object sender, RadRoutedEventArgs e)
        {
            NoShowExpander.IsExpanded = false;
            PatientAppExpander.IsExpanded = false;
        }

        private void PatientAppExpander_Expanded(object sender, RadRoutedEventArgs e)
        {
            NoShowExpander.IsExpanded = false;
            FutureAppExpander.IsExpanded = false;
        }
    }
}
