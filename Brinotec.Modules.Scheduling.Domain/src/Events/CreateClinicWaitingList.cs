/*
 * Asks for a waiting list for the clinic with this string id.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class CreateClinicWaitingList : IDomainEvent
    {
        public string ClinicId { get; set; }
    }
}
