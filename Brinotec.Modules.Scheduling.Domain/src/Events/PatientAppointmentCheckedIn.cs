/*
 * Records that a patient's appointment was checked in, identified by string ids and the
 * appointment time.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientAppointmentCheckedIn : IDomainEvent
    {      
        public string AppointmentId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
        public string ClinicId { get; set; }
        public string PatientId { get; set; }
    }
}
