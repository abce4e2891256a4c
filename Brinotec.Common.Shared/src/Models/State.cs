namespace Brinotec.Common.Models
{
    /// <summary>
    /// A state; Code holds its abbreviation.
    /// </summary>
    public class State : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
