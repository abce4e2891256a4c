/*
 * Patient keyed by a string ID, with a name, current admission and current room-bed; nothing here
 * keeps the two current values consistent.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;

    public class AdtPatient : Model<string>
    {
        #region Properties

        public string Name { get; set; }
        public InpatientAdmission CurrentAdmission { get; set; }
        public RoomBed CurrentRoom { get; set; }

        #endregion Properties
    }
}
