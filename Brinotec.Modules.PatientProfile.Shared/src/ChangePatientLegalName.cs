/*
 * Message changing one of the patient's legal names, chosen by LegalNameId, to the given first
 * name, last name, Mi and suffix, with a document number, the proof provided and the change date.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying a Patient's Legal Name")]
    public class ChangePatientLegalName : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string LegalNameId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Mi { get; set; }

        public string SuffixId { get; set; }

        public string DocumentNumber { get; set; }

        public string ProofProvidedId { get; set; }

        /// <summary>
        /// DateChanged is not nullable, so it arrives as DateTime.MinValue when omitted.
        /// </summary>
        public DateTime DateChanged { get; set; }
    }
}
