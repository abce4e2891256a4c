namespace Brinotec.Common.Models
{
    /// <summary>
    /// An employer with its address, keyed by its IEN.
    /// </summary>
    public class Employer : Model<long>
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Abbreviation { get; set; }

        public string Phone { get; set; }

        public string StreetAddress { get; set; }

        public string StreetAddressLine2 { get; set; }

        public string City { get; set; }

        public State State { get; set; }

        public string Zip { get; set; }

        /// <summary>
        /// Street, city, zip and state must all be given.
        /// </summary>
        public virtual bool IsAddressComplete()
        {
            return !(string.IsNullOrWhiteSpace(StreetAddress) || string.IsNullOrWhiteSpace(City) || string.IsNullOrWhiteSpace(Zip) || State == null);
        }
    }
}
