namespace Brinotec.Common.Models
{
    /// <summary>
    /// The service of a hospital location; Id and Code both hold the code.
    /// </summary>
    public class HospitalLocationService : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
