/*
 * A marker event with no data, signalling that a table maintenance item changed.
 */
namespace Brinotec.Client.Infrastructure.Events
{

    public class TableMaintenanceItemChangedEvent : ICompositeEvent
    {
    }
}
