using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// A person to contact for the patient (next of kin or emergency contact).
    /// </summary>
    public class ContactPerson
    {
        public virtual string Name { get; set; }

        public virtual Relationship Relationship { get; set; }

        public virtual Address Address { get; set; }

        /// <summary>
        /// A name, a relationship and a complete address.
        /// </summary>
        public virtual bool IsComplete()
        {
            return !string.IsNullOrWhiteSpace(Name) && Relationship != null && Address != null && Address.IsComplete();
        }
    }
}
