namespace Brinotec.Common.Models
{
    /// <summary>
    /// An ICD diagnosis; only its code number is stored.
    /// </summary>
    public class IcdDiagnosis : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }

        public string Description { get; set; }
    }
}
