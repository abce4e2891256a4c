using System;
using System.ComponentModel;
using Brinotec.Modules.Scheduling.Models;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Brinotec.Modules.Scheduling.Model
{
    /// <summary>
    /// An appointment as the schedule views place it: the appointment record on one clinic
    /// resource, or a waiting-list entry that is being dragged onto the schedule.
    /// </summary>
    public class ScheduleViewAppointment : IAppointment, INotifyPropertyChanged
    {
        private readonly ResourceCollection resources = new ResourceCollection();
        private DateTime start;
        private DateTime end;
        private ICategory category;
        private ITimeMarker timeMarker;
        private bool inFlight;

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime Start
        {
            get { return start; }
            set { start = value; OnPropertyChanged("Start"); }
        }

        public DateTime End
        {
            get { return end; }
            set { end = value; OnPropertyChanged("End"); }
        }

        public ResourceCollection Resources
        {
            get { return resources; }
        }

        public string Subject { get; set; }

        /// <summary>
        /// The status category the appointment is shown and filtered under.
        /// </summary>
        public ICategory Category
        {
            get { return category; }
            set { category = value; OnPropertyChanged("Category"); }
        }

        public ITimeMarker TimeMarker
        {
            get { return timeMarker; }
            set { timeMarker = value; OnPropertyChanged("TimeMarker"); }
        }

        public Appointment AppointmentData { get; set; }

        /// <summary>
        /// Set for an entry dragged from a clinic's waiting list; it has no appointment yet.
        /// </summary>
        public ClinicWaitingList ClinicWaitingList { get; set; }

        /// <summary>
        /// True while a change sent for this appointment has not been confirmed by the server.
        /// </summary>
        public bool InFlight
        {
            get { return inFlight; }
            set { inFlight = value; OnPropertyChanged("InFlight"); }
        }

        /// <summary>
        /// An appointment on a later day; one later today is not in the future.
        /// </summary>
        public bool IsInFuture()
        {
            return Start.Date > DateTime.Today;
        }

        public bool IsScheduled()
        {
            return HasStatus(BrinotecStatus.Scheduled);
        }

        public bool IsCheckedIn()
        {
            return HasStatus(BrinotecStatus.CheckedIn);
        }

        public bool IsCheckedOut()
        {
            return HasStatus(BrinotecStatus.CheckedOut);
        }

        public bool IsNoShow()
        {
            return HasStatus(BrinotecStatus.NoShow);
        }

        public bool IsCancelled()
        {
            return IsCancelledByClininc() || IsCancelledBypatient();
        }

        public bool IsCancelledByClininc()
        {
            return HasStatus(BrinotecStatus.CancelledByClinic);
        }

        public bool IsCancelledBypatient()
        {
            return HasStatus(BrinotecStatus.CancelledByPatient);
        }

        private bool HasStatus(BrinotecStatus status)
        {
            return AppointmentData != null && AppointmentData.BrinotecStatus == status;
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
