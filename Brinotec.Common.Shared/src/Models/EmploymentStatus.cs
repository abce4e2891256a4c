namespace Brinotec.Common.Models
{
    /// <summary>
    /// An employment status code with its meaning.
    /// </summary>
    public class EmploymentStatus : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
