namespace Brinotec.Common.Models
{
    /// <summary>
    /// A relationship to the insured or to the patient; Code holds its X12 code.
    /// </summary>
    public class Relationship : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }

        /// <summary>
        /// X12 code 18 is the insured person himself.
        /// </summary>
        public virtual bool IsSelf()
        {
            return Code == "18";
        }
    }
}
