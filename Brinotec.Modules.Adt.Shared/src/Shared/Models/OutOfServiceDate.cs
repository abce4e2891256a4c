/*
 * Records one period when a bed is out of service: the start date, the reason, a comment and an
 * optional return-to-service date.
 */
using System;
using Brinotec.Common;

namespace Brinotec.Modules.Adt.Shared.Models
{
	public class OutOfServiceDate : Model<String>
	{
		#region Public Properties

		public virtual DateTime DateOutOfService { get; set; }

		public virtual MasOutOfService Reason { get; set; }

		public virtual string Comment { get; set; }

		public virtual DateTime? ReturnToServiceDate { get; set; }

		#endregion
	}
}
