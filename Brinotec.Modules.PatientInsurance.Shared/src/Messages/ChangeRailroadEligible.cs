/*
 * Message payload for changing railroad retirement coverage, picked by RailroadId. Its fields
 * match AddRailroadEligible except that it has no Eligibilities list; the periods change through
 * ChangeRailroadEligibility instead.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Changes the railroad retirement coverage of a patient.
    /// </summary>
    [MessageDoc("For changing Railroad Retirement")]
    public class ChangeRailroadEligible : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string RailroadId { get; set; }

        public long? InsurerId { get; set; }

        public string PrefixId { get; set; }

        public string BeneficiaryId { get; set; }

        /// <summary>
        /// A nullable bool: null leaves the flag unspecified.
        /// </summary>
        public bool? RailroadCardCopyOnFile { get; set; }

        public DateTime? DateRailroadCcWasObtained { get; set; }

        public string RailroadName { get; set; }

        public string RailroadNumber { get; set; }

        public string PrimaryCareProvider { get; set; }

        public DateTime? RailroadDateOfBirth { get; set; }

        public string MbiNumber { get; set; }
    }
}
