/*
 * Domain event for a changed Prf assignment: its id, the history comments, plus Inactivate and
 * Reactivate flags marking the kind of change.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.PatientProfile.Domain.Events
{
    public class PrfAssignmentChanged : IDomainEvent
    {
        public long PrfAssignmentId { get; set; }

        public string HistoryComments { get; set; }

        public bool Inactivate { get; set; }

        public bool Reactivate { get; set; }
    }
}
