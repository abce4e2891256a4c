/*
 * Carries an edit to one room bed: its name, description, phone, out-of-service date and reason,
 * and comments. It also carries a list of wards that can assign the bed and a list of wards
 * removed from that set.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class ChangeRoomBed : IMessage
	{
		#region Public Constructors

		/// <summary>
		/// Sets both ward lists to empty lists, so a message made with new starts with no ward
		/// changes instead of null; a setter can still replace either list.
		/// </summary>
		public ChangeRoomBed() 
		{
			WardsWhichCanAssign = new List<string>();
			RemovedWardsWhichCanAssign = new List<string>();
		}

		#endregion

		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public string RoomBedId { get; set; }

		public string Name { get; set; }

		public string DescriptionId { get; set; }

		public string BedPhone { get; set; }

		public DateTime OutOfServiceDate { get; set; }

		public string OutOfServiceReasonId { get; set; }

		public string Comments { get; set; }

		public IList<string> WardsWhichCanAssign { get; set; }

		public IList<string> RemovedWardsWhichCanAssign { get; set; }
	}
}
