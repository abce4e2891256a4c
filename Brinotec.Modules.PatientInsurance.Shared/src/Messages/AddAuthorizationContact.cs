/*
 * Carries the data for one contact made about a prior authorization, sent as a patient message.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds a contact to a prior authorization; ParentId is the authorization's id.
    /// </summary>
    [MessageDoc("For adding a Prior Authorization Contact")]
    public class AddAuthorizationContact : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string ParentId { get; set; }

        /// <summary>
        /// Not nullable, so a contact date left unset arrives as DateTime.MinValue.
        /// </summary>
        public DateTime ContactDate { get; set; }

        /// <summary>
        /// The person, e-mail, fax, phone and notes are free text, with no checks in this type.
        /// </summary>
        public string ContactPerson { get; set; }

        public string ContactEmail { get; set; }

        public string ContactFax { get; set; }

        public string ContactPhone { get; set; }

        public string ContactNotes { get; set; }
    }
}
