/*
 * Holds a parent's name, birthplace, employer and contact details, with value-style equality.
 */
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class Parent
    {
        public Parent()
        {
        }

        public virtual string Name { get; set; }
        public virtual string BirthCity { get; set; }
        public virtual State BirthState { get; set; }
        public virtual Employer Employer { get; set; }
        public virtual string Phone { get; set; }
        public virtual string CellPhone { get; set; }
        public virtual string EmailAddress { get; set; }

        public bool Equals(Parent other)
        {
            // Only name, birth city, birth state and employer decide equality, and phone numbers
            // and email are ignored. Static object.Equals lets any compared value be null on
            // either side.
            return other != null && Equals(other.Name, Name) && Equals(other.BirthCity, BirthCity) && Equals(other.BirthState, BirthState) && Equals(other.Employer, Employer);
        }

        public override bool Equals(object obj)
        {
            // An object whose runtime type is not exactly Parent never equals a Parent.
            return obj != null && obj.GetType() == typeof(Parent) && Equals((Parent)obj);
        }

        public override int GetHashCode()
        {
            // Hashes only Name and BirthCity, which are both part of the equality check, so equal
            // parents always hash alike.
            return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ (BirthCity != null ? BirthCity.GetHashCode() : 0);
        }
    }
}
