/*
 * Message payload for adding railroad retirement coverage: it carries the coverage fields and, in
 * Eligibilities, the coverage's periods as nested AddRailroadEligibility messages.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds the railroad retirement coverage of a patient with its eligibility periods.
    /// </summary>
    [MessageDoc("For adding Railroad Retirement")]
    public class AddRailroadEligible : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public long? InsurerId { get; set; }

        public string PrefixId { get; set; }

        public string BeneficiaryId { get; set; }

        /// <summary>
        /// A nullable bool: null leaves the card-copy flag unspecified, which is distinct from
        /// false.
        /// </summary>
        public bool? RailroadCardCopyOnFile { get; set; }

        public DateTime? DateRailroadCcWasObtained { get; set; }

        public string RailroadName { get; set; }

        public string RailroadNumber { get; set; }

        public string PrimaryCareProvider { get; set; }

        public DateTime? RailroadDateOfBirth { get; set; }

        public string MbiNumber { get; set; }

        /// <summary>
        /// Null unless set; each item carries its own MessageId and ParentId, and this class does
        /// not fill them in.
        /// </summary>
        public List<AddRailroadEligibility> Eligibilities { get; set; }
    }
}
