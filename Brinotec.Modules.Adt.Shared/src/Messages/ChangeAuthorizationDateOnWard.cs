/*
 * Carries a change to one authorization date entry of a ward: the entry's Id, the ward, the date,
 * the bed type and the number of beds.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class ChangeAuthorizationDateOnWard : IMessage
	{
		#region IMessage impelmentation

		public string AuthorizationDateId { get; set; }

		public string WardLocationId { get; set; }

		public string MessageId { get; set; }

		#endregion

		public DateTime DateOfAuthorization { get; set; }

		public string BedTypeId { get; set; }

		public int NumberOfBeds { get; set; }
	}
}
