/*
 * Carries an edit to one deficiency on an incomplete chart. It names the chart by a numeric Id and
 * the deficiency entry by a string Id.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class ChangeIncompleteChartDeficiency : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public long IncompleteChartId { get; set; }

		public string IncompleteChartDeficiencyId { get; set; }

		public string ProviderId { get; set; }

		public string ChartDeficiencyId { get; set; }

		/// <summary>
		/// The nullable dates and other fields match AddDeficiencyToIncompleteChart; only the entry
		/// Id is added.
		/// </summary>
		public DateTime? DateResolved { get; set; }

		public DateTime? DateDelinquent { get; set; }

		public DateTime? DateDeleted { get; set; }

		public string DeleteReason { get; set; }

		public string Comments { get; set; }
	}
}
