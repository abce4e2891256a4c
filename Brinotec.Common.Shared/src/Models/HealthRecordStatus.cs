namespace Brinotec.Common.Models
{
    /// <summary>
    /// A health record status code, such as I, D or M, with its meaning.
    /// </summary>
    public class HealthRecordStatus : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
