/*
 * Domain event with an admission id, a ward location id and an action, which its handler copies
 * into an InpatientAdmissionSignal.
 */
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Shared.Signals;

namespace Brinotec.Modules.Adt.Domain.Events
{
    public class SignalInpatientAdmissionChanged : IDomainEvent
    {
        public string InpatientAdmissionId { get; set; }
        public string WardLocationId { get; set; }
        public InpatientAdmissionAction Action { get; set; }
    }
}
