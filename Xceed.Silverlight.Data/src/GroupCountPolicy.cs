using System.Linq;

namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Specifies the behavior of the source regarding the computing of group counts.
	/// </summary>
	internal enum GroupCountPolicy
	{
		/// <summary>
		/// The source does not compute groups counts.
		/// </summary>
		DoNotHandleCounts = 0,

		/// <summary>
		/// The source will compute the group counts and store them permanently.
		/// </summary>
		Cache = 1,

		/// <summary>
		/// The source will compute group count process and cache them temporarily.
		/// </summary>
		CacheAsEstimates = 2,

		/// <summary>
		/// The source will request group count process from the data storage.
		/// </summary>
		Query = 3,
	}
}
