/*
 * Carries new values for one existing chart deficiency, named by a numeric Id, with the same
 * fields that AddChartDeficiency takes.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class ChangeChartDeficiency : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public long ChartDeficiencyId { get; set; }

		public string Name { get; set; }

		public string Synonym { get; set; }

		public string GroupId { get; set; }

		public bool? Active { get; set; }
	}
}
