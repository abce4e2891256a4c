using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A preferred clinic of a user.
    /// </summary>
    public class ClinicUser : Model<string>
    {
        public string ResourceId { get; set; }

        public string UserId { get; set; }
    }
}
