using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// Why a patient was put on, or taken off, a waiting list (e.g. "5", scheduled).
    /// </summary>
    public class WaitingListReason : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
