using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// The status of an outpatient encounter (e.g. "2", checked out); Code is its abbreviation.
    /// </summary>
    public class AppointmentStatus : Model<string>
    {
        public string Name { get; set; }

        public string Code { get; set; }

        public bool NoShowAllowed { get; set; }
    }
}
