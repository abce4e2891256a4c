using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A hospital location of the clinic type with its scheduling resources. A clinic is
    /// configurable while it has at most one resource (none yet, or the one to configure).
    /// </summary>
    public class SchedulingClinic : Model<string>
    {
        private IList<SchedulingResource> resources = new List<SchedulingResource>();

        public string Name { get; set; }

        public LocationType TypeExtension { get; set; }

        public Institution Institution { get; set; }

        public MedicalCenterDivision Division { get; set; }

        public bool Active { get; set; }

        public string ResourceName { get; set; }

        public bool Configurable
        {
            get { return Resources.Count <= 1; }
        }

        public IList<SchedulingResource> Resources
        {
            get { return resources; }
            set { resources = value; }
        }
    }
}
