/*
 * Domain event for a new Prf assignment, carrying its long id, the comments entered and the
 * approver's id.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.PatientProfile.Domain.Events
{
    public class PrfAssignmentAdded : IDomainEvent
    {
        public long PrfAssignmentId { get; set; }

        public string Comments { get; set; }

        public string ApproverId { get; set; }
    }
}
