/*
 * Check-out event keyed only by patient id and appointment time, with no clinic.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientCheckedOut : IDomainEvent
    {        
        public string PatientId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
    }
}
