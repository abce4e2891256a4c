/*
 * A marker event with no data; publishing it is the whole signal.
 */
namespace Brinotec.Client.Infrastructure.Events
{
    public class LockViewDisabledEvent : ICompositeEvent
    {
        
    }
}
