namespace Brinotec.Common.Models
{
    /// <summary>
    /// An insurer's prescription billing status code with its meaning.
    /// </summary>
    public class RxBillingStatus : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
