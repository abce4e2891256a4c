/*
 * Carries a request to record, for one ward location, a dated number of beds of one bed type; it
 * only holds data.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class AddAuthorizationDateToWard : IMessage
	{
		#region IMessage impelmentation

		public string WardLocationId { get; set; }

		public string MessageId { get; set; }

		#endregion

		public DateTime DateOfAuthorization { get; set; }

		public string BedTypeId { get; set; }

		public int NumberOfBeds { get; set; }
	}
}
