/*
 * Reports that a cancellation was undone, with the appointment, clinic and patient ids and the
 * appointment time.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientAppointmentUndoCancel : IDomainEvent
    {        
        public string AppointmentId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
        public string ClinicId { get; set; }
        public string PatientId { get; set; }
    }
}
