/*
 * Describes a newly scheduled appointment; its handler reads ResourceId as the clinic id and
 * PatientId as the patient id, both as numeric strings.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class AppointmentScheduled : IDomainEvent
    {
        public string PatientId { get; set; }
        public string ResourceId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
        public bool Overbook { get; set; }
        public string OtherInfo { get; set; }
        public int LengthOfAppointment { get; set; }
    }
}
