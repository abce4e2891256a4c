using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A user of a scheduling resource and what he may do in it.
    /// </summary>
    public class ResourceUserModel : Model<string>
    {
        public bool CanModifyAppointments { get; set; }

        public bool CanModifySchedule { get; set; }

        public bool CanOverbook { get; set; }

        public bool MasterOverbook { get; set; }

        public Person User { get; set; }
    }
}
