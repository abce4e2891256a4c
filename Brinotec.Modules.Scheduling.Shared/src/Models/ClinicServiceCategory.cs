using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// The visit service category a clinic's visits are filed under.
    /// </summary>
    public class ClinicServiceCategory : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
