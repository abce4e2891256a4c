using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A resource a user may work in (BSDX_RESOURCE_USER), with his rights there.
    /// </summary>
    public class SchedulingResourceAccess : Model<string>
    {
        public long UserId { get; set; }

        public SchedulingResource Resource { get; set; }

        public bool CanModifyAppointments { get; set; }

        public bool CanModifySchedule { get; set; }

        public bool CanOverbook { get; set; }

        public bool MasterOverbook { get; set; }
    }
}
