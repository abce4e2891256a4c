using System.Collections.ObjectModel;

namespace Brinotec.Modules.Adt.Model
{
    /// <summary>
    /// A ward of the bed grid with its rooms.
    /// </summary>
    public class GroupWrapper
    {
        public GroupWrapper()
        {
            Rooms = new ObservableCollection<RoomWrapper>();
        }

        public long WardLocationId { get; set; }

        public string Name { get; set; }

        public ObservableCollection<RoomWrapper> Rooms { get; set; }
    }
}
