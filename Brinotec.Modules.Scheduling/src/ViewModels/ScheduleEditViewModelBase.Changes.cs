using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    public partial class ScheduleEditViewModelBase
    {
        private List<Appointment> patientAppointments;
        private List<Appointment> futureAppointments;
        private List<Appointment> noShowAppointments;

        /// <summary>
        /// Every appointment of the patient, newest first.
        /// </summary>
        public List<Appointment> PatientAppointments
        {
            get { return patientAppointments; }
            set { patientAppointments = value; RaisePropertyChanged(() => PatientAppointments); }
        }

        /// <summary>
        /// The patient's scheduled appointments from now on.
        /// </summary>
        public List<Appointment> FutureAppointments
        {
            get { return futureAppointments; }
            set { futureAppointments = value; RaisePropertyChanged(() => FutureAppointments); }
        }

        /// <summary>
        /// The appointments the patient did not come to.
        /// </summary>
        public List<Appointment> NoShowAppointments
        {
            get { return noShowAppointments; }
            set { noShowAppointments = value; RaisePropertyChanged(() => NoShowAppointments); }
        }

        /// <summary>
        /// Loads the patient's appointments (GET Appointment, $filter on the patient) into the
        /// three lists the booking windows show.
        /// </summary>
        protected void LoadPatientAppointments(string patientId)
        {
            if (string.IsNullOrEmpty(patientId))
            {
                PatientAppointments = FutureAppointments = NoShowAppointments = new List<Appointment>();
                return;
            }

            DataQueryService.GetDataItems<Appointment>("Appointment")
                .Where(x => x.PatientId == patientId)
                .ToList()
                .Subscribe(list =>
                    {
                        PatientAppointments = list.OrderByDescending(x => x.AppointmentDateTime).ToList();
                        FutureAppointments = PatientAppointments.Where(x => x.AppointmentDateTime >= DateTime.Now && x.BrinotecStatus == BrinotecStatus.Scheduled).OrderBy(x => x.AppointmentDateTime).ToList();
                        NoShowAppointments = PatientAppointments.Where(x => x.BrinotecStatus == BrinotecStatus.NoShow).ToList();
                    });
        }

        /// <summary>
        /// Loads the patient's active record flags for the flag menu of the banner
        /// (GET PatientRecordFlags/{patient}).
        /// </summary>
        private void ExecutePrfMenuOpeningCommand()
        {
            if (Patient == null)
            {
                return;
            }

            DataQueryService.GetDataItems<PatientRecordFlag>("PatientRecordFlags", Patient.ID)
                .Where(x => x.Active == true)
                .ToList()
                .Subscribe(list => PatientRecordFlags = list.ToList());
        }

        /// <summary>
        /// Tells the schedules and appointment lists that the appointments changed, or that the
        /// change failed and their old state stands.
        /// </summary>
        protected void PublishChange(Appointment appointment, bool succeeded, AppointmentChangeAction action)
        {
            var changed = new AppointmentsChangedEvent
                {
                    Status = succeeded ? AppointmentChangeStatus.Succeeded : AppointmentChangeStatus.Failed,
                    Action = action
                };
            changed.Appointments.Add(new AppointmentChangeItem(appointment.ID, appointment.Patient != null ? appointment.Patient.ID : appointment.PatientId));
            EventAggregator.Publish(changed);
        }
    }
}
