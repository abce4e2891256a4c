/*
 * Carries a request to create room beds for one ward across a range of room numbers, from
 * RoomNumberStart to RoomNumberEnd, with a prefix, a suffix and a description.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class CreateRoomBedBulk : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public int RoomNumberStart { get; set; }

		public int RoomNumberEnd { get; set; }

		public string Prefix { get; set; }

		public string SuffixString { get; set; }

		public string DescriptionId { get; set; }

		public string WardLocationId { get; set; }
	}
}
