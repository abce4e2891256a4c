using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A scheduling resource as a member of a resource group.
    /// </summary>
    public class ResourceGrouvellaTo : Model<long>
    {
        public string Name { get; set; }

        public HospitalLocation HospitalLocation { get; set; }
    }
}
