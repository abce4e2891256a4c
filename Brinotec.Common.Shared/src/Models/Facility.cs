namespace Brinotec.Common.Models
{
    /// <summary>
    /// A facility (a LOCATION row).
    /// </summary>
    public class Facility : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
