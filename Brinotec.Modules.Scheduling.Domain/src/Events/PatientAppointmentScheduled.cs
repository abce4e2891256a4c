/*
 * Describes a scheduled patient appointment. Besides the ids and time, it flags overbooking,
 * removal from the waiting list, and whether the appointment was migrated from the clinic given by
 * OldClinicId.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientAppointmentScheduled : IDomainEvent
    {        
        public string AppointmentId { get; set; }
        public string PatientId { get; set; }
        public string ClinicId { get; set; }
        public DateTime AppointmentDateTime { get; set; }
        public bool RemovePatientFromWaitingList { get; set; }
        public bool Overbook { get; set; }
        public bool WasAppointmentMigrated { get; set; }
        public string OldClinicId { get; set; }
    }
}
