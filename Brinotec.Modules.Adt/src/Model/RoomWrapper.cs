using System.Collections.ObjectModel;

namespace Brinotec.Modules.Adt.Model
{
    /// <summary>
    /// A room of the bed grid: the beds whose names share the part before the dash ("413-A", "413-B").
    /// </summary>
    public class RoomWrapper
    {
        public RoomWrapper()
        {
            Beds = new ObservableCollection<BedWrapper>();
        }

        public long RoomBedId { get; set; }

        public string Name { get; set; }

        public ObservableCollection<BedWrapper> Beds { get; set; }
    }
}
