/*
 * Carries only the Id of the patient whose do-not-resuscitate flag is to be toggled.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class ToggleDoNotResuscitate : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public string PatientId { get; set; }
	}
}
