/*
 * Models a ward location with its division, specialty, service, seriously ill setting, hospital
 * location and beds.
 */
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Shared.Models
{
	public class WardLocation : Model<long>
	{
		#region Fields

		IList<RoomBed> beds;

		#endregion

		#region Constructor

		public WardLocation()
		{
			beds = new List<RoomBed>();
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Unlike CurrentlyOutOfService and Beds, these properties are not virtual.
		/// </summary>
		public string Name { get; set; }

		public MedicalCenterDivision Division { get; set; }

		public WardLocationSpecialty Specialty { get; set; }

		public SpecialtyService Service { get; set; }

		public SeriouslyIll SeriouslyIll { get; set; }

		public HospitalLocation HospitalLocationFilePointer { get; set; }

		public virtual bool CurrentlyOutOfService { get; set; }

		/// <summary>
		/// Beds returns a copy made by ToList, so changes to the returned list do not reach the
		/// ward; the setter keeps the list it is given.
		/// </summary>
		public virtual List<RoomBed> Beds
		{
			get
			{
				return beds.ToList();
			}
			set
			{
				beds = value;
			}
		}

		#endregion
	}
}
