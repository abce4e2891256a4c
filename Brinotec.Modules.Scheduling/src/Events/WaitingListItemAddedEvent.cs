using Brinotec.Client.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Events
{
    /// <summary>
    /// An entry was added to a clinic's waiting list, or changed.
    /// </summary>
    public class WaitingListItemAddedEvent : ICompositeEvent
    {
        public string ClinicId { get; set; }
    }
}
