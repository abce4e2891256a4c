/*
 * Raised by UndoCheckInAppointmentHandler after a check-in is reversed, with the appointment,
 * clinic and patient ids and time copied from the request.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientAppointmentUndoCheckIn : IDomainEvent
    {        
        public string AppointmentId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
        public string ClinicId { get; set; }
        public string PatientId { get; set; }
    }
}
