namespace Brinotec.Common.Models
{
    /// <summary>
    /// An insurer read for lists: its IEN, name and the key of its insurer type.
    /// </summary>
    public class InsurerLite : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }

        public string InsurerTypeId { get; set; }
    }
}
