/*
 * Pairs a room bed with a ward location that can assign it, keyed by a string identifier.
 */
#region

using Brinotec.Infrastructure.Domain;

#endregion

namespace Brinotec.Modules.Adt.Domain.Domain {
    public class WardsWhichCanAssignEntity : Entity<string> {
        public virtual RoomBedEntity RoomBed { get; set; }
        public virtual WardLocationEntity WardWhichCanAssign { get; set; }
    }
}
