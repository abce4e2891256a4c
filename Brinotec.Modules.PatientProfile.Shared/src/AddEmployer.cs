/*
 * Message asking for an employer record to be created with its name, abbreviation, phone and
 * address; unlike the patient messages, it does not implement IPatientMessage.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Adding an Employer")]
    public class AddEmployer : IMessage
    {
        public string MessageId { get; set; }

        public string Name { get; set; }

        public string Phone { get; set; }

        public string Abbreviation { get; set; }

        public string StreetAddress { get; set; }

        public string StreetAddressLine2 { get; set; }

        public string City { get; set; }

        public string StateId { get; set; }

        public string Zip { get; set; }
    }
}
