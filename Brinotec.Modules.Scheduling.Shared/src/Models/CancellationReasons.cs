using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A reason for cancelling an appointment; Type says who cancels. Inactive is null while the
    /// reason is in use.
    /// </summary>
    public class CancellationReasons : Model<string>
    {
        public string Name { get; set; }

        public CancellationReasonType Type { get; set; }

        public string Inactive { get; set; }
    }
}
