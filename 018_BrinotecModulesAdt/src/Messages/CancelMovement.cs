using System;
using Brinotec.Common.Messages;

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
	}
}
