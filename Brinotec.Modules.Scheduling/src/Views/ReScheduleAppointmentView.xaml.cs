/*
 * Code-behind for a non-shared RadWindow that takes its view model as DataContext and makes three
 * expanders behave as an accordion, so opening one collapses the other two.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("ReScheduleAppointmentView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReScheduleAppointmentView : RadWindow
    {
        public ReScheduleAppointmentView()
        {
            InitializeComponent();
        }

        [Import]
        public ReScheduleAppointmentViewModel ViewModel
        {
            set { DataContext = value; }
        }

        /// <summary>
        /// Each Expanded handler closes the two other expanders; adding a fourth expander means
        /// updating all three handlers and giving it one of its own.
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
