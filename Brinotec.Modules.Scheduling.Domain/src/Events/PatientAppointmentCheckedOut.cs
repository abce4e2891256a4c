/*
 * Records a patient appointment's check-out, with clinic, appointment and patient ids and the
 * appointment time.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientAppointmentCheckedOut : IDomainEvent
    {
        public string ClinicId { get; set; }
        public string AppointmentId { get; set; }
        public string PatientId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
    }
}
