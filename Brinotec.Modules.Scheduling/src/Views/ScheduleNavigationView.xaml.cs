using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.Windows.Controls.ScheduleView;

namespace Brinotec.Modules.Scheduling.Views
{
    /// <summary>
    /// The date, view mode and time mode bar above the schedule (SchedulerTopRegion). It works on
    /// the schedule's own view model; the List mode shows the clinics' appointment list in the
    /// schedule's place.
    /// </summary>
    [Export("ScheduleNavigationView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ScheduleNavigationView : UserControl
    {
        public ScheduleNavigationView()
        {
            InitializeComponent();
        }

        [Import]
        public ResourceScheduleViewModel ViewModel
        {
            get { return (ResourceScheduleViewModel)DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// The step of the previous and next buttons: a week in week view, else a day.
        /// </summary>
        public DateTimeInterval DateInterval
        {
            get { return new DateTimeInterval(ViewModel != null && ViewModel.State.CurrentViewMode == ScheduleViewMode.Week ? 7 : 1, 0); }
        }

        private void OnDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.ChangeSchedulerVisibleDateRangeCommand.Execute(null);
            }
        }

        private void OnViewModeChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel == null || ViewModes.SelectedItem == null)
            {
                return;
            }

            var state = ViewModel.State;
            var wasMonth = state.CurrentViewMode == ScheduleViewMode.Month;
            var mode = (ScheduleViewMode)System.Enum.Parse(typeof(ScheduleViewMode), (string)((ComboBoxItem)ViewModes.SelectedItem).Content);
            state.CurrentViewMode = mode;

            if (wasMonth != (mode == ScheduleViewMode.Month))
            {
                ViewModel.UpdateSchedulerOnMonthModeChangedCommand.Execute(wasMonth);
            }

            var regionManager = FindRegionManager();
            regionManager.RequestNavigate(Constants.RegionNames.SchedulerPanelRegion,
                                          mode == ScheduleViewMode.List ? Constants.SchedulingViewNames.ResourceAppointmentsView : Constants.SchedulingViewNames.ResourceScheduleView);
            ViewModel.ChangeSchedulerVisibleDateRangeCommand.Execute(null);
        }

        private void OnTimeModeChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel == null || TimeModes.SelectedItem == null)
            {
                return;
            }

            ViewModel.State.DisplayTimeMode = (DisplayTimeMode)System.Enum.Parse(typeof(DisplayTimeMode), (string)((ComboBoxItem)TimeModes.SelectedItem).Content);
            ViewModel.ExecuteChangeDisplayModeCommand();
        }

        /// <summary>
        /// The region manager of the scheduling screen: the nearest one set on this view or an
        /// ancestor, else the application's.
        /// </summary>
        private IRegionManager FindRegionManager()
        {
            for (DependencyObject current = this; current != null; current = VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current))
            {
                var manager = RegionManager.GetRegionManager(current);
                if (manager != null)
                {
                    return manager;
                }
            }

            return ViewModel.RegionManager;
        }
    }
}
