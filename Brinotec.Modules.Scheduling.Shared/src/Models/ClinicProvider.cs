using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A provider of a clinic; one of them may be the clinic's default provider.
    /// </summary>
    public class ClinicProvider : Model<string>
    {
        public bool? DefaultProvider { get; set; }

        public Person Provider { get; set; }
    }
}
