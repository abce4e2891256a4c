/*
 * Action-name constants; every value equals its member name except SearchAll. Because they are
 * const, each value is copied into calling assemblies at compile time, so changing one requires
 * rebuilding those assemblies.
 */
namespace Brinotec.Infrastructure
{
	public class ResourceActions
	{
		/// <summary>
		/// The value is "~all", not the member name, so text comparisons must use "~all".
		/// </summary>
		public const string SearchAll = "~all";
		public const string Search = "Search";
		public const string SearchByDivision = "SearchByDivision";
        public const string GetParameters = "GetParameters";
        public const string GetAccessBlock = "GetAccessBlock";
        public const string GetAlternateResourceById = "GetAlternateResourceById";
        public const string SearchWithObs = "SearchWithObs";
        public const string SearchWithNonObs = "SearchWithNonObs";
	    public const string SearchADT = "SearchADT";
	    public const string GetActivities = "GetActivities";
		}
}
