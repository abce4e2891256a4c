/*
 * Bed status filters; values count up from 0, with All last at 6.
 */
namespace Brinotec.Modules.Adt.Model
{
    public enum ADTStatus
    {
        OccupiedBeds,
        Observation,
        AvailableBeds,
        OutOfService,
        SeriouslyIll,
        DoNotResuscitate,
        All
    }
}
