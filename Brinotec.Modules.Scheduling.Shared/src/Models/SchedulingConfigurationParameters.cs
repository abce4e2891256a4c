using System.Collections.Generic;
using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// The configuration of a clinic's scheduling resource: the clinic's parameters and the
    /// resource's users.
    /// </summary>
    public class SchedulingConfigurationParameters : Model<string>
    {
        private IList<ResourceUserModel> resourceUsers = new List<ResourceUserModel>();

        public ClinicConfigurationParameters ClinicParameters { get; set; }

        public IList<ResourceUserModel> ResourceUsers
        {
            get { return resourceUsers; }
            set { resourceUsers = value; }
        }
    }
}
