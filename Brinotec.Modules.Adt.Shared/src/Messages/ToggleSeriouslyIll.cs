/*
 * Carries only the Id of the patient whose seriously ill status is to be toggled.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class ToggleSeriouslyIll : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public string PatientId { get; set; }
	}
}
