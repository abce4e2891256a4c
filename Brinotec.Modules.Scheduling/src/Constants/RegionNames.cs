/*
 * Adds scheduler region name constants to the inherited infrastructure set. Each constant's value
 * equals its own field name, so callers reach both shared and scheduler region names through one
 * class.
 */
using Brinotec.Client.Infrastructure.Constants;

namespace Brinotec.Modules.Scheduling.Constants
{
    public class RegionNames : Brinotec.Client.Infrastructure.Constants.RegionNames
    {
        public const string SchedulerLeftRegion = "SchedulerLeftRegion";
        public const string SchedulerTopRegion = "SchedulerTopRegion";
        public const string SchedulerRightRegion = "SchedulerRightRegion";
        public const string SchedulerPanelRegion = "SchedulerPanelRegion";
        public const string SchedulerGroupRegion = "SchedulerGroupRegion";
    }
}
