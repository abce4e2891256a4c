/*
 * Names the room-bed whose configuration changed. Unlike most events here, it does not implement
 * ICompositeEvent.
 */
namespace Brinotec.Client.Infrastructure.Events
{
    public class RoombedConfigurationChangedEvent
    {
        public RoombedConfigurationChangedEvent(string roomBedId)
        {
            RoomBedId = roomBedId;
        }

        public string RoomBedId { get; private set; }
    }
}
