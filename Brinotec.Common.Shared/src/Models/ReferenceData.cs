namespace Brinotec.Common.Models
{
    /// <summary>
    /// One entry of a reference data list as sent to the client.
    /// </summary>
    public class ReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
