/*
 * Carries the data for one new room bed, which has no Id of its own yet, and the list of wards
 * that can assign it.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class CreateRoomBed : IMessage
	{
		#region Public Constructors

		/// <summary>
		/// Starts WardsWhichCanAssign as an empty list, so a new message does not begin with null
		/// there; unlike ChangeRoomBed, there is no list of removed wards.
		/// </summary>
		public CreateRoomBed() 
		{
			WardsWhichCanAssign = new List<string>();
		}

		#endregion

		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		#region Public Properties

		public string Name { get; set; }

		public string DescriptionId { get; set; }

		public string BedPhone { get; set; }

		public DateTime OutOfServiceDate { get; set; }

		public string OutOfServiceReasonId { get; set; }

		public string Comments { get; set; }

		public IList<string> WardsWhichCanAssign { get; set; }
		#endregion
	}
}
