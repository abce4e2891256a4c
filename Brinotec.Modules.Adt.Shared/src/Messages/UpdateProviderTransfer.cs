/*
 * Carries an edit to a provider transfer within an admission: the movement type, the transfer Id,
 * the new time and the attending physician's Id.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class UpdateProviderTransfer : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public string MovementTypeId { get; set; }

		public long AdmissionId { get; set; }

		public long TransferId { get; set; }

		public DateTime TransferDateTime { get; set; }

		public string AttendingPhysicianId { get; set; }
	}
}
