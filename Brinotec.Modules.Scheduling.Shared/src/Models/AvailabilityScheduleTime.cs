using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// One schedule time of a clinic availability day.
    /// </summary>
    public class AvailabilityScheduleTime : Model<string>
    {
    }
}
