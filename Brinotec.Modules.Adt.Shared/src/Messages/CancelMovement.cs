using System;
using Brinotec.Common.Messages;
using Brinotec.Modules.Adt.Models;

namespace Brinotec.Modules.Adt.Messages
{
	public class CancelMovement : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public string PatientId { get; set; }

		public string InpatientAdmissionId { get; set; }

		public string WardLocationId { get; set; }

		/// <summary>
		/// Not nullable, so leaving it unset sends DateTime.MinValue.
		/// </summary>
		public DateTime AdmissionDateTime { get; set; }

		public int Transaction { get; set; }

		/// <summary>
		/// The values of Transaction: the MAS transaction type of the movement to cancel.
		/// </summary>
		public static class TransactionType
		{
			public const int Admission = (int)CancelMovementToIndicate.Admission;
			public const int Discharge = (int)CancelMovementToIndicate.Discharge;
		}
	}
}
