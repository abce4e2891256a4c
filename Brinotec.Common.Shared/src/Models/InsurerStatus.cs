namespace Brinotec.Common.Models
{
    /// <summary>
    /// An insurer status code with its meaning.
    /// </summary>
    public class InsurerStatus : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
