namespace Brinotec.Common.Models
{
    /// <summary>
    /// A patient condition code, such as D, S or B, with its meaning.
    /// </summary>
    public class Condition : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
