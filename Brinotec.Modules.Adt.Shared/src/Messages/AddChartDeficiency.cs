/*
 * Carries the fields for a new chart deficiency entry: a name, a synonym, a group and an Active
 * flag that may be left null.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class AddChartDeficiency : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public string Name { get; set; }

		public string Synonym { get; set; }

		public string GroupId { get; set; }

		public bool? Active { get; set; }
	}
}
