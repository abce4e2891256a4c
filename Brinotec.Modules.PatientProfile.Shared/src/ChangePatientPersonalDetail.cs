/*
 * Carries a request to change one patient's personal details, such as identity, birth, marital,
 * religious, eligibility and employment data. It holds only settable properties and has no logic
 * of its own. Coded values travel as string IDs.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    /// <summary>
    /// A message for handling the updating of patient personal details
    /// </summary>
    [MessageDoc("For Modifying Patient's Personal Detail")]
    public class ChangePatientPersonalDetail : IMessage, IPatientMessage
    {
        public string MessageId {get;set;}
        public string PatientId { get; set; }
        public string SocialSecurityNumber { get; set; }
        public string ReasonForNoSsnId { get; set; }
        /// <summary>
        /// Unlike the other fields this one is not nullable, so a sender that never sets it sends
        /// DateTime.MinValue instead of null.
        /// </summary>
        public DateTime DateOfBirth { get; set; }
        public string SexId { get; set; }
        public string MaritalStatusId { get; set; }
        public string BirthCity { get; set; }
        public string BirthStateId { get; set; }
        public string ReligiousPreferenceId { get; set; }
        public string BeneficiaryId { get; set; }
        public string EligibilityStatusId { get; set; }
        public string EmployerId { get; set; }
        public string EmploymentStatusId { get; set; }
        public string SsnVerificationStatusId { get; set; }
        /// <summary>
        /// These three collections are not initialized here, so each stays null unless the sender
        /// assigns it.
        /// </summary>
        public List<string> EligibilityModifierReason { get; set; }
        public Dictionary<string, string> RaceInformation { get; set; }
        public Dictionary<string, string> EthnicityInformation { get; set; }
    }
}
