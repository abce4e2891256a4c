/*
 * Answers read-only booking questions by running LINQ filters over the query repository. It
 * reports how many active appointments hold a clinic time slot and whether a patient already has
 * an appointment at a time. It also finds a clinic's waiting list and the purpose of visit of one
 * matched appointment, and each method is a separate read.
 */
using System;
using System.Linq;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Services
{
	public class AppointmentAvailability : IAppointmentAvailability
    {
        private readonly IQueryRepository repository;
        private readonly ISchedulingService schedulingService;

        public AppointmentAvailability(IQueryRepository repository, ISchedulingService schedulingService)
		{
            this.repository = repository;
            this.schedulingService = schedulingService;
	    }

        /// <summary>
        /// Counts appointments at exactly this date-time whose Status is null, the state treated as
        /// still holding the slot; the numeric clinic id becomes text to match the stored ClinicId.
        /// </summary>
        public int TimeSlotsBeingUsed(DateTime timeSlot, long clinicId)
        {
            return repository.Query<Appointment>().Where(x => x.AppointmentDateTime == timeSlot
                                                                && x.ClinicId == clinicId.ToString()
                                                                    && x.Status == null).Count();
        }

        public bool ConflictingPatientAppointments(DateTime timeSlot, string patientId)
        {
            // Matches on the exact start time only, so an appointment that began earlier and still
            // runs at timeSlot is not found; the clinic is not part of the filter.
            var appointment = repository.Query<Appointment>()
                                            .FirstOrDefault(x => x.AppointmentDateTime == timeSlot
                                                                   && x.Patient.ID == patientId);
            return appointment != null;
        }

        public NextAvaApptIndicator DefaultNextAvaApptIndicator()
        {
            return repository.Query<NextAvaApptIndicator>().FirstOrDefault(x => x.Code == "1");
        }

        public long GetWaitingListId(string clinicId)
        {
            var count = repository.Query<WaitingList>().Where(x => x.Clinic.ID == clinicId).Count();
            // Returns 0 when the clinic has no waiting list; otherwise it returns the ID of the
            // first match, and the count check keeps FirstOrDefault from yielding null here.
            return count <= 0 ? 0 : repository.Query<WaitingList>().FirstOrDefault(x => x.Clinic.ID == clinicId).ID;
        }

        public PurposeOfVisit GetAppointmentPurposeOfVisit(string patientId, string clinicId, DateTime appointmentDateTime)
        {
            var appt = repository.Query<Appointment>().FirstOrDefault(x => x.Patient.ID == patientId
                                                                            && x.ClinicId == clinicId
                                                                                && x.AppointmentDateTime == appointmentDateTime);
            // null when no appointment matches patient, clinic and exact time.
            return appt == null ? null : appt.PurposeOfVisit;
        }
	}
}
