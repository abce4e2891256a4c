using Brinotec.Common;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The action of a patient record flag assignment history entry: "1" new, "3" inactivate, "4" reactivate.
    /// </summary>
    public class PrfAssignmentHistoryAction : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
