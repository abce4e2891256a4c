/*
 * Models the full configuration of one ward location. This covers its definition, division,
 * specialty, services, GL ordering and bed counts, plus three lists of authorized bed entries,
 * out-of-service entries and beds. Each list is held in a private field that the constructor sets
 * to an empty list. Each list property hands out a copy of that list.
 */
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Shared.Models
{
	public class WardLocationConfiguration : Model<long>
	{
		#region Fields

		IList<AuthorizedBeds> authorizedBedsDate;

		IList<OutOfService> outOfServiceDate;

		IList<RoomBed> beds;

		#endregion

		#region Constructor

		/// <summary>
		/// Starting all three lists empty lets the getters of a new configuration return empty
		/// lists instead of throwing on null.
		/// </summary>
		public WardLocationConfiguration()
		{
			authorizedBedsDate = new List<AuthorizedBeds>();

			outOfServiceDate = new List<OutOfService>();

			beds = new List<RoomBed>();
		}
		#endregion

		#region Public Properties

		public virtual string Name { get; set; }

		public virtual GarralinWardDefinition WardDefinition { get; set; }

		public virtual MedicalCenterDivision Division { get; set; }

		public virtual WardLocationSpecialty Specialty { get; set; }

		public virtual string BedSection { get; set; }

		public virtual SpecialtyService Service { get; set; }

		public virtual bool? RaiMdsWard { get; set; }

		public virtual bool PrintWardOnWristband { get; set; }

		public virtual int FyTarget { get; set; }

		public virtual SeriouslyIll SeriouslyIll { get; set; }

		public virtual int Terminal { get; set; }

		public virtual string PrimaryLocation { get; set; }

		public virtual bool? IntermediateMedicine { get; set; }

		public virtual HospitalLocation HospitalLocationFilePointer { get; set; }

		public virtual double GlOrder { get; set; }

		public virtual string GlHeader { get; set; }

		public virtual WardLocationNursingService NServ { get; set; }

		public virtual bool CurrentlyOutOfService { get; set; }

		/// <summary>
		/// These three counts are plain stored ints; nothing in this class works them out from the
		/// lists below.
		/// </summary>
		public virtual int BedsOutOfService { get; set; }

		public virtual int AuthorizedBeds { get; set; }

		public virtual int OperatingBeds { get; set; }

		/// <summary>
		/// Each getter copies with ToList, so code that adds an entry must build a new list and
		/// assign it. The setter keeps that list itself, and if null is assigned, the getter
		/// throws.
		/// </summary>
		public virtual List<AuthorizedBeds> AuthorizedBedsDate
		{
			get
			{
				return authorizedBedsDate.ToList();
			}
			set
			{
				authorizedBedsDate = value;
			}
		}

		public virtual List<OutOfService> OutOfServiceDate
		{
			get
			{
				return outOfServiceDate.ToList();
			}
			set
			{
				outOfServiceDate = value;
			}
		}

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
