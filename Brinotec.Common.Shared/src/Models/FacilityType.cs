namespace Brinotec.Common.Models
{
    /// <summary>
    /// A facility type code with its meaning.
    /// </summary>
    public class FacilityType : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
