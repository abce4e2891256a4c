/*
 * Extends the shared region name constants, so RegionNames here reaches both the inherited names
 * and the three Adt-specific regions.
 */
using Brinotec.Client.Infrastructure.Constants;

namespace Brinotec.Modules.Adt.Constants
{
    public class RegionNames : Client.Infrastructure.Constants.RegionNames
    {
        public const string AdtToolBarRegion = "AdtToolBarRegion";
        public const string AdtFilterRegion = "AdtFilterRegion";

        public const string AdtUseCaseRegion = "AdtUseCaseRegion";
    }
}
