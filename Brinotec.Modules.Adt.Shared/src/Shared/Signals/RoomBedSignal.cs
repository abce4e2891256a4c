/*
 * Carries one room-bed ID; unlike the other signals, it does not derive from Signal.
 */
namespace Brinotec.Modules.Adt.Shared.Signals
{
    public class RoomBedSignal
    {
        public string RoomBedId { get; set; }
    }
}
