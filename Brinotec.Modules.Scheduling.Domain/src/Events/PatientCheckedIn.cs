/*
 * Describes a patient check-in: clinic, patient and provider ids, the actual check-in time next to
 * the scheduled appointment time, the visit purpose and the clinic stop code.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientCheckedIn : IDomainEvent
    {        
        public string ClinicId { get; set; }
        public string PatientId { get; set; }
        public string ProviderId { get; set; }
        public DateTime CheckInTime { get; set; }
        public DateTime AppointmentDateTime { get; set; }
        public string PurposeOfVisit { get; set; }
        public string ClinicStopCode { get; set; }
    }
}
