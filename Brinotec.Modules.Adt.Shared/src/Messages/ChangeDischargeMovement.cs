/*
 * Carries an edit to a discharge movement: the admission and discharge Ids, the movement type, the
 * new discharge time and the transfer facility.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class ChangeDischargeMovement : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public long AdmissionId { get; set; }

		public long DischargeId { get; set; }

		public long FacilityMovementTypeId { get; set; }

		public DateTime DischargeDateTime { get; set; }

		public long TransferFacilityId { get; set; }
	}
}
