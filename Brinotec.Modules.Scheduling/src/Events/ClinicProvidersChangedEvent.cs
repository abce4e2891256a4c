using Brinotec.Client.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Events
{
    /// <summary>
    /// The providers of the clinic being configured changed.
    /// </summary>
    public class ClinicProvidersChangedEvent : ICompositeEvent
    {
    }
}
