/*
 * Raised by UndoNoShowAppointmentHandler; unlike the other undo events, its AppointmentId comes
 * from the reverted appointment rather than the request.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientAppointmentUndoNoShow : IDomainEvent
    {        
        public string AppointmentId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
        public string ClinicId { get; set; }
        public string PatientId { get; set; }
    }
}
