/*
 * Carries an edit to one ward. This covers its names, division, ICU and progressive care flags,
 * and bed counts per bed category. It also covers the nursing service and seriously ill Ids, the
 * print order, and the room bed Ids added to or removed from the ward.
 */
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
    public class ChangeWard : IMessage
	{
		#region Public Constructors

		/// <summary>
		/// Both room bed lists start empty, so a sender that changes no beds can leave them as they
		/// are, and readers find empty lists rather than null.
		/// </summary>
		public ChangeWard() 
		{
			AddedRoomBedList = new List<long>();

			RemovedRoomBedList = new List<long>();
		}

		#endregion

		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public string WardId { get; set; }

		public string Name { get; set; }

		public string Abbreviation { get; set; }

		public string DivisionId { get; set; }

		public bool IcuScuWard { get; set; }

		public bool ProgressiveCareUnit { get; set; }

		public bool Inactive { get; set; }
		
		/// <summary>
		/// The eleven bed counts are plain ints, so any count the sender does not set arrives as
		/// zero.
		/// </summary>
		public int NumberOfAdultMedicalBeds { get; set; }

		public int NumberOfPediatricMedicalBeds { get; set; }

		public int NumberOfObstetricBeds { get; set; }

		public int NumberOfTuberculosisBeds { get; set; }

		public int NumberOfSubstanceAbuseBeds { get; set; }

		public int NumberOfMentalHealthBeds { get; set; }

		public int NumberOfIcuScuBeds { get; set; }

		public int NumberOfPcuBeds { get; set; }

		public int NumberOfAdultSurgicalBeds { get; set; }

		public int NumberOfPediatricSurgicalBeds { get; set; }

		public int NumberOfNewbordBeds { get; set; }

		public string NServId { get; set; }

		public string SeriouslyIllId { get; set; }

		/// <summary>
		/// PrintOrder is a double, so it can hold values such as 1.5 that lie between whole
		/// numbers.
		/// </summary>
		public double PrintOrder { get; set; }

		/// <summary>
		/// Bed Ids are longs, matching the numeric Id of RoomBed.
		/// </summary>
		public IList<long> AddedRoomBedList { get; set; }

		public IList<long> RemovedRoomBedList { get; set; }
    }
}
