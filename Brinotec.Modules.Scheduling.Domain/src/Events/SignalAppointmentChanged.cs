/*
 * Signals that an appointment changed, identified by clinic, appointment and patient ids and the
 * appointment time.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class SignalAppointmentChanged : IDomainEvent
    {        
        public string ClinicId { get; set; }
        public string AppointmentId { get; set; }
        public string PatientId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
    }
}
