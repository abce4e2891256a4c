/*
 * Models one admitting regulation entry: its number, name, regulation text, CfrNumber2 and EdrCode
 * values, an Active flag and a linked nursing home.
 */
using Brinotec.Common;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class VaAdmittingRegulation : Model<long>
    {
		#region Public Properties

		public virtual int Number { get; set; }

		public virtual string Name { get; set; }

		public virtual string Regulation { get; set; }

		public virtual string CfrNumber2 { get; set; }

		public virtual string EdrCode { get; set; }

		public virtual bool Active { get; set; }

		public virtual NursingHome NursingHome { get; set; }

		#endregion
	}
}
