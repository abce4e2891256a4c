/*
 * Signals that a waiting-list patient was scheduled at a clinic, with a flag for removing the
 * patient from the list.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class PatientOnWaitingListScheduled : IDomainEvent
    {        
        public string PatientId { get; set; }
        public string ClinicId { get; set; }
        public bool RemovePatientFromWatingList { get; set; }
    }
}
