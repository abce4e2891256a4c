namespace Brinotec.Common.Models
{
    /// <summary>
    /// A location type; Code holds its designation.
    /// </summary>
    public class LocationType : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
