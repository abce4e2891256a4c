/*
 * Raised by UndoCheckOutAppointmentHandler once a check-out is undone, with the request's clinic,
 * appointment and patient ids and time.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientAppointmentUndoCheckOut : IDomainEvent
    {
        public string ClinicId { get; set; }
        public string AppointmentId { get; set; }
        public string PatientId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
    }
}
