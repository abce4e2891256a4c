/*
 * Describes a cancelled patient appointment, with the appointment, clinic and patient ids as
 * strings and the scheduled time.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientAppointmentCancelled : IDomainEvent
    {        
        public string AppointmentId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
        public string ClinicId { get; set; }
        public string PatientId { get; set; }
    }
}
