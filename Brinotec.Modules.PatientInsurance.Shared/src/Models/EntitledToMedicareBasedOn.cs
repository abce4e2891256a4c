using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// What a patient's Medicare entitlement is based on (MSP questionnaire, part 3).
    /// </summary>
    public class EntitledToMedicareBasedOn : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
