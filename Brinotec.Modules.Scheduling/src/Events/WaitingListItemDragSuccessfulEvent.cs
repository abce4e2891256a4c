using Brinotec.Client.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Events
{
    /// <summary>
    /// A waiting-list entry dragged onto the schedule was booked, or was not.
    /// </summary>
    public class WaitingListItemDragSuccessfulEvent : ICompositeEvent
    {
        public string WaitingListItemId { get; set; }

        public string ClinicId { get; set; }

        public bool IsScheduled { get; set; }
    }
}
