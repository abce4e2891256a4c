/*
 * Models one room bed with its description, phone and out-of-service state, the wards it belongs
 * to and its out-of-service periods, and builds a display title from these.
 */
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Shared.Models
{
	public class RoomBed : Model<long>
	{
		#region Fields

		IList<Ward> wards;

		IList<OutOfServiceDate> outOfServiceDates;

		#endregion

		#region Constructor

		public RoomBed()
		{
			wards = new List<Ward>();

			outOfServiceDates = new List<OutOfServiceDate>();
		}
		#endregion

		#region Public Properties

		public virtual string Name { get; set; }

		public virtual RoomBedDescription Description { get; set; }

		public virtual bool CurrentlyOutOfService { get; set; }

		public virtual string BedPhone { get; set; }

		/// <summary>
		/// Both list getters return a fresh copy made by ToList, so adding to the returned list
		/// changes nothing here; to change the lists, assign a new list through the setter.
		/// </summary>
		public virtual List<Ward> Wards
		{
			get
			{
				return wards.ToList();
			}
			set
			{
				wards = value;
			}
		}

		public virtual List<OutOfServiceDate> OutOfServiceDates
		{
			get
			{
				return outOfServiceDates.ToList();
			}
			set
			{
				outOfServiceDates = value;
			}
		}

		public virtual string Title
		{
			get
			{
				// Adds the description name in parentheses unless there is no description or its
				// Id equals NoDescription. For example, Name 101 with a description named Window
				// gives "101 (Window)".
				return this.Name + ((this.Description != null && this.Description.Id != RoomBedDescription.NoDescription) ? string.Format(" ({0})", this.Description.Name) : string.Empty);
			}
		}

		#endregion
	}
}
