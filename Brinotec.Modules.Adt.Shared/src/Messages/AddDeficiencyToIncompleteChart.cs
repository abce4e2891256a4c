/*
 * Carries the data to attach one chart deficiency to an incomplete chart, named by a numeric Id,
 * together with a provider, comments and optional dates.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class AddDeficiencyToIncompleteChart : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public long IncompleteChartId { get; set; }

		public string ProviderId { get; set; }

		public string ChartDeficiencyId { get; set; }

		/// <summary>
		/// All three dates are nullable, so a message may carry none of them.
		/// </summary>
		public DateTime? DateResolved { get; set; }

		public DateTime? DateDelinquent { get; set; }

		public DateTime? DateDeleted { get; set; }

		public string DeleteReason { get; set; }

		public string Comments { get; set; }
	}
}
