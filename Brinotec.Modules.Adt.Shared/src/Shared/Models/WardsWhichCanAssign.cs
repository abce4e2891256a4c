/*
 * Links one room bed, by its numeric Id, to a ward location that can assign it.
 */
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Shared.Models
{
	public class WardsWhichCanAssign : Model<string>
	{
		#region Public Properties

		public long RoomBed { get; set; }

		public WardLocation Ward { get; set; }
		#endregion
	}
}
