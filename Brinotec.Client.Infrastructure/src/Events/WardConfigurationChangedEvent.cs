/*
 * Names the ward whose configuration changed; it does not implement ICompositeEvent.
 */
namespace Brinotec.Client.Infrastructure.Events
{
    public class WardConfigurationChangedEvent
    {
        public WardConfigurationChangedEvent(string wardId)
        {
            WardId = wardId;
        }

        public string WardId { get; private set; }
    }
}
