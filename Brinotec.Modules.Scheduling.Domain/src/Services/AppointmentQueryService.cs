/*
 * Answers scheduling appointment queries over IQueryRepository. It reports whether a user is
 * linked to a clinic's resources, finds a patient's appointment at a given time, finds the
 * resource appointments under a clinic's slot for that time, and checks whether that time at a
 * clinic still has a free slot. The two resource lookups first find the single slot for the clinic
 * and time, then match the patient's appointments whose Parent is that slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Domain.Services
{
    public class AppointmentQueryService : IAppointmentQueryService
    {
        private readonly IQueryRepository queryRepository;

        public AppointmentQueryService(IQueryRepository queryRepository)
        {
            this.queryRepository = queryRepository;
        }


        public bool IsUserPrivileged(string userId, long clinicId)
        {
            // Every resource whose clinic matches is checked, so users linked to any resource
            // of the clinic are counted as privileged.
            var resources = this.queryRepository.Query<Resource>().Where(x => x.Clinic != null && x.Clinic.Id == clinicId).ToList();

            // Resource users with no User are skipped, and with no matching resources the result
            // is false.
            return resources.Any(resource => resource.ResourceUsers.Any(x => x.User != null && x.User.Id == userId));
        }

        public PatientAppointmentEntity GetPatientAppointmentEntity(long patientId, DateTime appointmentDateTime)
        {
            // SingleOrDefault returns null when the patient has no appointment at that exact time
            // and throws if there is more than one.
            return this.queryRepository.Query<PatientAppointmentEntity>().SingleOrDefault(x => x.Patient.Id == patientId && x.AppointmentDateTime == appointmentDateTime);
        }

        public ResourceAppointmentEntity GetResourceAppointmentEntity(long patientId, long clinicId, DateTime appointmentDateTime)
        {
            // The time must match exactly. No slot gives null, and more than one slot for the
            // clinic and time makes SingleOrDefault throw.
            var slot = this.queryRepository.Query<ResourceAppointmentSlotEntity>().SingleOrDefault(x => x.Clinic.Id == clinicId && x.AppointmentDateTime == appointmentDateTime);
            return slot != null ? this.queryRepository.Query<ResourceAppointmentEntity>().SingleOrDefault(x => x.Patient.Id == patientId && x.Parent.Id == slot.Id) : null;
        }

        public IEnumerable<ResourceAppointmentEntity> GetAllResourceAppointmentEntities(long patientId, long clinicId, DateTime appointmentDateTime)
        {
            var slot = this.queryRepository.Query<ResourceAppointmentSlotEntity>().SingleOrDefault(x => x.Clinic.Id == clinicId && x.AppointmentDateTime == appointmentDateTime);

            // Unlike the single lookup, this returns an unexecuted query that runs when
            // enumerated. It returns null rather than an empty sequence when no slot exists.
            return slot != null ? this.queryRepository.Query<ResourceAppointmentEntity>().Where(x => x.Patient.Id == patientId && x.Parent.Id == slot.Id) : null;
        }

        public bool CanScheduleAppointment(string clinicId, DateTime appointmentDateTime, int slots)
        {
             // The status filter runs in memory after ToList, so every appointment at this time
             // and clinic is loaded first. Appointments cancelled by clinic or patient and no-shows free their
             // slot; with slots at 0 or below the result is always false.
             return  this.queryRepository.Query<Appointment>()
                                 .Where(x => x.AppointmentDateTime == appointmentDateTime && x.ClinicId == clinicId)
                                 .ToList()
                                 .Count(x => x.BrinotecStatus != BrinotecStatus.CancelledByClinic &&  
                                             x.BrinotecStatus != BrinotecStatus.NoShow   && 
                                             x.BrinotecStatus != BrinotecStatus.CancelledByPatient) < slots ? true : false;
        }
    }
}
