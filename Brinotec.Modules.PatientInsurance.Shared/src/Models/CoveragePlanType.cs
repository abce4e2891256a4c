using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// The plan type of a coverage type.
    /// </summary>
    public class CoveragePlanType : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
