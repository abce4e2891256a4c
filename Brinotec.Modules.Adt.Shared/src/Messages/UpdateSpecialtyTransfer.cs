/*
 * Carries an edit to a specialty transfer with the same fields as UpdateProviderTransfer, plus a
 * treating specialty Id.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class UpdateSpecialtyTransfer : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public string MovementTypeId { get; set; }

		public long AdmissionId { get; set; }

		public long TransferId { get; set; }

		public DateTime TransferDateTime { get; set; }

		public string AttendingPhysicianId { get; set; }

		public string FacilityTreatingSpecialtyId { get; set; }
	}
}
