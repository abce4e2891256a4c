namespace Brinotec.Common.Models
{
    /// <summary>
    /// An insurer type, with the kind of patient insurance it stands for.
    /// </summary>
    public class InsurerType : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }

        public PatientInsurerType PatientInsurerType { get; set; }
    }
}
