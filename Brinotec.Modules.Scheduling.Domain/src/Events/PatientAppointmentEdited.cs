/*
 * Announces that a patient appointment was edited, identified by clinic, appointment and patient
 * ids and time.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientAppointmentEdited : IDomainEvent
    {
        public string ClinicId { get; set; }
        public string AppointmentId { get; set; }
        public string PatientId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
    }
}
