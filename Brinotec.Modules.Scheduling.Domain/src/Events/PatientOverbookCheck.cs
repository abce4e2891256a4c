/*
 * Carries the patient, clinic, appointment time and overbook flag for an overbooking check on an
 * appointment.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientOverbookCheck : IDomainEvent
    {
        public string PatientId { get; set; }
        public string ClinicId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
        public bool Overbook { get; set; }
    }
}
