namespace Brinotec.Common.Models
{
    /// <summary>
    /// A type of insurer code with its meaning.
    /// </summary>
    public class TypeOfInsurer : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
