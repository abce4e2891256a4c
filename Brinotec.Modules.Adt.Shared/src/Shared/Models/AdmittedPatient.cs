/*
 * Model keyed by a long ID whose only added data is a room-bed.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;

    public class AdmittedPatient : Model<long>
    {
        #region Properties

        public RoomBed RoomBed { get; set; }

        #endregion Properties
    }
}
