using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// A street address with its phones; a component of the patient and of his contacts.
    /// </summary>
    public class Address
    {
        public virtual string StreetLine1 { get; set; }

        public virtual string StreetLine2 { get; set; }

        public virtual string StreetLine3 { get; set; }

        public virtual string City { get; set; }

        public virtual State State { get; set; }

        public virtual string ZipCode { get; set; }

        public virtual string NonUsZipCode { get; set; }

        public virtual string WorkPhone { get; set; }

        public virtual string ResidencePhone { get; set; }

        public virtual string PhoneNumber { get; set; }

        /// <summary>
        /// A street, city and state, and a ZIP code, or a non-US postal code for a state past the 51 US
        /// states.
        /// </summary>
        public virtual bool IsComplete()
        {
            if (string.IsNullOrWhiteSpace(StreetLine1) || string.IsNullOrWhiteSpace(City) || State == null)
            {
                return false;
            }

            long stateId;
            return long.TryParse(State.Id, out stateId) && stateId > 51 ? !string.IsNullOrWhiteSpace(NonUsZipCode) : !string.IsNullOrWhiteSpace(ZipCode);
        }

        /// <summary>
        /// Two addresses are equal when every line, phone and the state are.
        /// </summary>
        public virtual bool Equals(Address other)
        {
            return other != null && StreetLine1 == other.StreetLine1 && StreetLine2 == other.StreetLine2 && StreetLine3 == other.StreetLine3
                && City == other.City && ZipCode == other.ZipCode && NonUsZipCode == other.NonUsZipCode && WorkPhone == other.WorkPhone
                && ResidencePhone == other.ResidencePhone && PhoneNumber == other.PhoneNumber
                && (State == null ? other.State == null : other.State != null && State.Id == other.State.Id);
        }
    }
}
