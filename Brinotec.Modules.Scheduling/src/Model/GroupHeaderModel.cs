using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Model
{
    /// <summary>
    /// One clinic column of a schedule view, with what the user may do on it.
    /// </summary>
    public class GroupHeaderModel : IResource
    {
        /// <summary>
        /// The resource's combined id, "clinic-resource".
        /// </summary>
        public string ResourceName { get; set; }

        public string DisplayName { get; set; }

        public string ResourceType { get; set; }

        public bool CanModifyAppointments { get; set; }

        public bool CanModifySchedule { get; set; }

        public bool CanOverbook { get; set; }
    }
}
