/*
 * A plain message for adding a legal name to a patient. It holds the patient and name record ids,
 * the name parts, a document number, a proof id and the date of the change, and has no logic of
 * its own.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying a Patient's Legal Name")]
    public class AddPatientLegalName : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string LegalNameId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Mi { get; set; }

        public string SuffixId { get; set; }

        public string DocumentNumber { get; set; }

        /// <summary>
        /// This id is numeric, unlike the string ids above, so an unset value reads as zero.
        /// </summary>
        public long ProofProvidedId { get; set; }

        public DateTime DateChanged { get; set; }

        public bool AddAsAlias { get; set; }
    }
}
