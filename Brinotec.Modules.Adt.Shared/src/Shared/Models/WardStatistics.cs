/*
 * A plain holder of bed counts for one named ward: total, occupied, available and out of service;
 * it computes nothing.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
	public class WardStatistics
	{
		#region Public Properties

		public string WardName { get; set; }

		public int TotalBedCount { get; set; }

		public int OccupiedCount { get; set; }

		public int AvailableBedCount { get; set; }

		public int OutOfServiceCount { get; set; }

		#endregion
	}
}
