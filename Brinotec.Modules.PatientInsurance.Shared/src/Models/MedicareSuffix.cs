using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A Medicare number suffix; Name holds the suffix code.
    /// </summary>
    public class MedicareSuffix : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
