using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// The parameters of a scheduling resource: its clinic's booking rules. Version tells a
    /// client whether its cached copy is current.
    /// </summary>
    public class SchedulingResourceParameters : Model<string>
    {
        public string Name { get; set; }

        public ClinicParameters ClinicParameters { get; set; }

        /// <summary>The length of the clinic's slots in minutes (the resource's TIME_SCALE).</summary>
        public long TimeScale { get; set; }

        public string CombinedId
        {
            get { return ID + "-" + (ClinicParameters == null ? null : ClinicParameters.ID); }
        }

        public string Version { get; set; }
    }
}
