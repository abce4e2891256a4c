/*
 * Marks a patient appointment as a no-show, identified by appointment, clinic and patient ids and
 * time.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientAppointmentNoShow : IDomainEvent
    {        
        public string AppointmentId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
        public string ClinicId { get; set; }
        public string PatientId { get; set; }
    }
}
