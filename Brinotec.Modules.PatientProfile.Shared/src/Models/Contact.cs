using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A person to contact for a patient: the next of kin or the emergency contact.
    /// </summary>
    public class Contact : IModelComponent
    {
        public string Name { get; set; }

        public Relationship Relationship { get; set; }

        public string StreetAddressLine1 { get; set; }

        public string City { get; set; }

        public State State { get; set; }

        public string ZipCode { get; set; }

        public string PhoneNumber { get; set; }

        public string WorkPhone { get; set; }
    }
}
