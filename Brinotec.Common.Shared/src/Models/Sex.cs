namespace Brinotec.Common.Models
{
    /// <summary>
    /// A sex code (CODE) with its meaning (MEANING).
    /// </summary>
    public class Sex : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }

        /// <summary>
        /// The code U records a sex as unknown.
        /// </summary>
        public virtual bool IsUnknown()
        {
            return Id == "U";
        }
    }
}
