/*
 * Models a transfer facility with a name, a location and an inactivation date that may be null.
 */
using System;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class TransferFacility : Model<long>
    {
		#region Public Properties

		public virtual string Name { get; set; }

		public virtual Nullable<DateTime> InactivationDate { get; set; }

		public virtual Location Location { get; set; }

		#endregion
    }
}
