/*
 * Models a ward specialty with a string Id, a name, a print name and the service it belongs to.
 */
using Brinotec.Common;

namespace Brinotec.Modules.Adt.Shared.Models
{
	public class WardLocationSpecialty : Model<string>
	{
		#region Public Properties
		
		public virtual string Name { get; set; }

		public virtual string PrintName { get; set; }

		public virtual SpecialtyService Service { get; set; }

		#endregion
	}
}
