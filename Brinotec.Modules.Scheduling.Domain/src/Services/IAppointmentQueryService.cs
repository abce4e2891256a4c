/*
 * Declares the read-side lookups the aggregates call: appointments found by patient id, clinic id
 * and date-time, and the per-clinic privilege check that Clinic.IsUserPrivileged uses for
 * non-supervisors.
 */
using Brinotec.Modules.Scheduling.Domain.Domain;
using System;
using System.Collections.Generic;

namespace Brinotec.Modules.Scheduling.Domain.Services
{
    public interface IAppointmentQueryService
    {
        PatientAppointmentEntity GetPatientAppointmentEntity(long patientId, DateTime appointmentDateTime);
        bool IsUserPrivileged(string userId, long clinicId);
        ResourceAppointmentEntity GetResourceAppointmentEntity(long patientId, long clinicId, DateTime appointmentDateTime);
        IEnumerable<ResourceAppointmentEntity> GetAllResourceAppointmentEntities(long patientId, long clinicId, DateTime appointmentDateTime);
    }
}
