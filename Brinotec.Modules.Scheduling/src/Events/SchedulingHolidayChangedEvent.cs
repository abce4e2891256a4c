using Brinotec.Client.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Events
{
    /// <summary>
    /// A holiday was added, changed or removed.
    /// </summary>
    public class SchedulingHolidayChangedEvent : ICompositeEvent
    {
    }
}
