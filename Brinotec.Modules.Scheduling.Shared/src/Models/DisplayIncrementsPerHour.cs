using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A clinic's display increment; its name reads like "15-MIN" and gives the time scale.
    /// </summary>
    public class DisplayIncrementsPerHour : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
