/*
 * Carries an edit to a bed switch transfer within an admission: the movement type, the transfer
 * Id, the new time and the numeric Id of the bed.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class UpdateSwitchBedTransfer : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public string MovementTypeId { get; set; }

		public long AdmissionId { get; set; }

		public long TransferId { get; set; }

		public DateTime TransferDateTime { get; set; }

		public long RoomBedId { get; set; }
	}
}
