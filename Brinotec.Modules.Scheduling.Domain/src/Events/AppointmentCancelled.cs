/*
 * Carries string clinic and patient ids plus the appointment time; the handler parses the ids and
 * skips empty ones.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class AppointmentCancelled : IDomainEvent
    {        
        public string ClinicId { get; set; }
        public string PatientId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
    }
}
