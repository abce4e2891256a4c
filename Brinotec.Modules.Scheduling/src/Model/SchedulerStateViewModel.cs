using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.Scheduling.Models;
using FluentDateTime;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Model
{
    /// <summary>
    /// One shared instance is exported, so the filter, group, schedule and waiting-list screens
    /// and the scheduling popups all see the same clinics, statuses, date and view mode.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SchedulerStateViewModel : ViewModelBase
    {
        private readonly object locker = new object();
        private bool isInitialized;
        private ScheduleViewMode currentViewMode = ScheduleViewMode.Day;
        private DateTime selectedDate = DateTime.Today;
        private DateTime calendarDisplayDate = DateTime.Today;
        private DisplayTimeMode displayTimeMode = DisplayTimeMode.AllDay;
        private TimeSpan displayClinicHoursBegin = TimeSpan.Zero;
        private TimeSpan displayClinicHoursEnd = TimeSpan.FromHours(24);
        private double currentZoom = 1;
        private SchedulingResourceAccess selectedClinicForMonth;
        private SchedulingResourceGroupVisual selectedSchedulingResourceGroup;
        private AccessBlockSlot selectedSlot;
        private bool isWaitingListOpen;
        private List<Holiday> holidays = new List<Holiday>();

        public SchedulerStateViewModel()
        {
            Resources = new ObservableCollection<SchedulingResourceAccess>();
            SelectedClinics = new ObservableCollection<SchedulingResourceAccess>();
            Parameters = new ObservableCollection<SchedulingResourceParameters>();
            SchedulingResourceGroups = new ObservableCollection<SchedulingResourceGroupVisual>();
        }

        #region Properties

        /// <summary>
        /// The clinics the user has put on his preferred list (GET UserPreferredClinics).
        /// </summary>
        public ObservableCollection<SchedulingResourceAccess> Resources { get; private set; }

        /// <summary>
        /// The clinics shown side by side in day and week view.
        /// </summary>
        public ObservableCollection<SchedulingResourceAccess> SelectedClinics { get; private set; }

        /// <summary>
        /// The parameters of the clinics loaded so far, one entry per clinic.
        /// </summary>
        public ObservableCollection<SchedulingResourceParameters> Parameters { get; private set; }

        /// <summary>
        /// The groups of the preferred clinics, and one transient group for clinics in no group.
        /// </summary>
        public ObservableCollection<SchedulingResourceGroupVisual> SchedulingResourceGroups { get; private set; }

        /// <summary>
        /// One category per appointment status, named after the status; null until Initialize.
        /// </summary>
        public List<Category> AppointmentStatuses { get; private set; }

        /// <summary>
        /// The statuses whose appointments the schedule shows.
        /// </summary>
        public ObservableCollection<Category> SelectedStatuses { get; private set; }

        /// <summary>
        /// Federal and local holidays of this year and the next.
        /// </summary>
        public List<Holiday> Holidays
        {
            get { return holidays; }
            set { holidays = value; RaisePropertyChanged(() => Holidays); }
        }

        public ScheduleViewMode CurrentViewMode
        {
            get { return currentViewMode; }
            set { currentViewMode = value; RaisePropertyChanged(() => CurrentViewMode); }
        }

        public DateTime SelectedDate
        {
            get { return selectedDate; }
            set { selectedDate = value; RaisePropertyChanged(() => SelectedDate); }
        }

        public DateTime CalendarDisplayDate
        {
            get { return calendarDisplayDate; }
            set { calendarDisplayDate = value; RaisePropertyChanged(() => CalendarDisplayDate); }
        }

        public DisplayTimeMode DisplayTimeMode
        {
            get { return displayTimeMode; }
            set { displayTimeMode = value; RaisePropertyChanged(() => DisplayTimeMode); }
        }

        public TimeSpan DisplayClinicHoursBegin
        {
            get { return displayClinicHoursBegin; }
            set { displayClinicHoursBegin = value; RaisePropertyChanged(() => DisplayClinicHoursBegin); }
        }

        public TimeSpan DisplayClinicHoursEnd
        {
            get { return displayClinicHoursEnd; }
            set { displayClinicHoursEnd = value; RaisePropertyChanged(() => DisplayClinicHoursEnd); }
        }

        public double CurrentZoom
        {
            get { return currentZoom; }
            set { currentZoom = value; RaisePropertyChanged(() => CurrentZoom); }
        }

        /// <summary>
        /// The one clinic shown in month view.
        /// </summary>
        public SchedulingResourceAccess SelectedClinicForMonth
        {
            get { return selectedClinicForMonth; }
            set { selectedClinicForMonth = value; RaisePropertyChanged(() => SelectedClinicForMonth); }
        }

        public SchedulingResourceGroupVisual SelectedSchedulingResourceGroup
        {
            get { return selectedSchedulingResourceGroup; }
            set { selectedSchedulingResourceGroup = value; RaisePropertyChanged(() => SelectedSchedulingResourceGroup); }
        }

        /// <summary>
        /// The access block covering the slot last selected on the schedule.
        /// </summary>
        public AccessBlockSlot SelectedSlot
        {
            get { return selectedSlot; }
            set { selectedSlot = value; RaisePropertyChanged(() => SelectedSlot); }
        }

        public bool IsWaitingListOpen
        {
            get { return isWaitingListOpen; }
            set { isWaitingListOpen = value; RaisePropertyChanged(() => IsWaitingListOpen); }
        }

        #endregion

        /// <summary>
        /// Idempotent: every importer calls it, only the first call sets up the statuses and
        /// loads the clinics and holidays.
        /// </summary>
        public void Initialize()
        {
            lock (locker)
            {
                if (isInitialized) return;
                isInitialized = true;
            }

            AppointmentStatuses = new List<Category>();
            SelectedStatuses = new ObservableCollection<Category>();
            foreach (var status in new[] { BrinotecStatus.Scheduled, BrinotecStatus.CheckedIn, BrinotecStatus.CheckedOut, BrinotecStatus.NoShow, BrinotecStatus.CancelledByClinic, BrinotecStatus.CancelledByPatient })
            {
                AppointmentStatuses.Add(new Category { CategoryName = status.ToString(), CategoryBrush = new SolidColorBrush(GetStatusColor(status)) });
            }

            foreach (var status in AppointmentStatuses)
            {
                SelectedStatuses.Add(status);
            }

            LoadUserResources();
            LoadHolidays();
        }

        /// <summary>
        /// Reloads the user's preferred clinics (GET UserPreferredClinics). Clinics still on the
        /// list keep their instance, so selections made from them stay valid; clinics taken off
        /// the list also leave the selection.
        /// </summary>
        public void LoadUserResources()
        {
            DataQueryService.GetCachedDataItems<SchedulingResourceAccess>("UserPreferredClinics", null, true)
                .ObserveOnDispatcher()
                .Subscribe(list =>
                    {
                        var loaded = list ?? new List<SchedulingResourceAccess>();

                        foreach (var removed in Resources.Where(x => loaded.All(y => y.ID != x.ID)).ToList())
                        {
                            Resources.Remove(removed);
                            SelectedClinics.Remove(removed);
                            if (SelectedClinicForMonth == removed)
                            {
                                SelectedClinicForMonth = null;
                            }
                        }

                        foreach (var added in loaded.Where(x => Resources.All(y => y.ID != x.ID)).OrderBy(x => x.Resource.Name))
                        {
                            Resources.Add(added);
                        }

                        LoadResourceGroups();
                    });
        }

        /// <summary>
        /// The range the schedule shows: the selected day, its Sunday-to-Saturday week, or its
        /// month.
        /// </summary>
        public void GetDateRange(out DateTime start, out DateTime end)
        {
            switch (CurrentViewMode)
            {
                case ScheduleViewMode.Week:
                    start = SelectedDate.StartOfWeek(DayOfWeek.Sunday);
                    end = SelectedDate.EndOfWeek(DayOfWeek.Saturday);
                    break;
                case ScheduleViewMode.Month:
                    start = SelectedDate.Date.FirstDayOfMonth();
                    end = SelectedDate.Date.LastDayOfMonth().EndOfDay();
                    break;
                default:
                    start = SelectedDate.Date;
                    end = SelectedDate.EndOfDay();
                    break;
            }
        }

        private void LoadResourceGroups()
        {
            var groups = Resources.SelectMany(x => x.Resource.SchedulingResourceGroups).Distinct().OrderBy(x => x.Name).ToList();
            groups.Add(SchedulingResourceGroups.FirstOrDefault(x => x.Transient) ?? new SchedulingResourceGroupVisual { Name = "Other Clinics" });

            SchedulingResourceGroups.Clear();
            foreach (var group in groups)
            {
                SchedulingResourceGroups.Add(group);
            }
        }

        private void LoadHolidays()
        {
            DataQueryService.GetDataItems<Holiday>("FederalHolidays", new[] { "GetHolidaysByYear", DateTime.Today.Year.ToString() })
                .ToList()
                .Subscribe(list => Holidays = list.ToList());
        }

        private static Color GetStatusColor(BrinotecStatus status)
        {
            switch (status)
            {
                case BrinotecStatus.CheckedIn:
                    return Color.FromArgb(255, 62, 83, 41);
                case BrinotecStatus.CheckedOut:
                    return Color.FromArgb(255, 128, 128, 128);
                case BrinotecStatus.NoShow:
                    return Color.FromArgb(255, 174, 144, 55);
                case BrinotecStatus.CancelledByClinic:
                case BrinotecStatus.CancelledByPatient:
                    return Color.FromArgb(255, 148, 82, 80);
                default:
                    return Color.FromArgb(255, 78, 118, 162);
            }
        }
    }
}
