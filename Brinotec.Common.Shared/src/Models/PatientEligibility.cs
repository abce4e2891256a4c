namespace Brinotec.Common.Models
{
    /// <summary>
    /// A patient eligibility status code, such as D or I, with its meaning.
    /// </summary>
    public class PatientEligibility : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
