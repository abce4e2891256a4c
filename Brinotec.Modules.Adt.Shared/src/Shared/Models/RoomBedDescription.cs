/*
 * A reference data entry for a bed description; RoomBed.Title treats the entry whose Id equals
 * NoDescription as having no description.
 */
using Brinotec.Common;

namespace Brinotec.Modules.Adt.Shared.Models
{
 
    public class RoomBedDescription : IReferenceData
    {
        #region Public Constants

		public const string NoDescription = "1";

		#endregion

		#region Public Properties

		public string Id { get; set; }

		public string Name { get; set; }

		public string Code { get; set; }

		public bool Inactive { get; set; }

        #endregion
    }
}
