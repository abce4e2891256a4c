/*
 * Code-behind for an availability screen that limits its Telerik scheduler to one selected
 * appointment and keeps a calendar's displayed date tied to its selected date, using a flag so the
 * pull-back happens once per selection.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.ReportViewer.Silverlight;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("AvailabilityConfigurationView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AvailabilityConfigurationView : UserControl
    {
        /// <summary>
        /// Set when the calendar's selection changes, and cleared after the display-date handler
        /// has snapped back once.
        /// </summary>
        bool isSelectionChanged = false;
        public AvailabilityConfigurationView()
        {
            InitializeComponent();
            this.Scheduler.AppointmentSelectionChanged += OnSelectedAppointmentChanged;
        }

        [Import]
        public AvailabilityConfigurationViewModel ViewModel
        {
            set { this.DataContext = value; }
        }

        private void OnSelectedAppointmentChanged(object sender, Telerik.Windows.Controls.SelectionChangedEventArgs e)
        {
            // When an appointment is newly selected, every other selected appointment is dropped,
            // so a multi-select ends with only the current SelectedAppointment.
            if (e.AddedItems.Count > 0)
            {
                this.Scheduler.SelectedAppointments.RemoveAll(x => x != this.Scheduler.SelectedAppointment);
            }
        }

        void Calendar_SelectedDatesChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            isSelectionChanged = true;
            Calendar calendar = sender as Calendar;
            if (calendar != null)
            {
                if (calendar.SelectedDate != null)
                {
                    calendar.DisplayDate = calendar.SelectedDate.Value;
                }
            }
        }

        void Calendar_DisplayDateChanged(object sender, CalendarDateChangedEventArgs e)
        {
            Calendar calendar = sender as Calendar;
            if (calendar != null)
            {
                if (calendar.SelectedDate != null)
                {
                    // Reverts only the first change after a selection that moves away from the
                    // selected date; after selecting the 10th, one navigation elsewhere returns to
                    // the 10th, and later ones stay.
                    if (calendar.SelectedDate.Value.Date != calendar.DisplayDate.Date && isSelectionChanged == true)
                    {
                        calendar.DisplayDate = calendar.SelectedDate.Value;
                        isSelectionChanged = false;
                    }
                }
            }
        }
    }
}
