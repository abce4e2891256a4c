using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A category of an insurance sequence (CATEGORY_PRIORITIZING_SOC_CATEGORY).
    /// </summary>
    public class Category : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
