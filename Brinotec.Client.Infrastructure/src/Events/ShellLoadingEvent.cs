/*
 * Two marker events with no data: one for shell loading and one for a change of division.
 */
namespace Brinotec.Client.Infrastructure.Events
{
    public class ShellLoadingEvent : ICompositeEvent
    {
    }

    public class DivisionChangedEvent : ICompositeEvent
    {
    }
}
