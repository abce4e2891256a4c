/*
 * Message payload that changes a prior authorization picked by PriorAuthorizationId. It repeats a
 * subset of the fields of AddPriorAuthorization and has no PatientId.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Changes the status, dates and count of a prior authorization.
    /// </summary>
    [MessageDoc("For changing a Prior Authorization")]
    public class ChangePriorAuthorizationStatus : IMessage
    {
        public string MessageId { get; set; }

        public string PriorAuthorizationId { get; set; }

        public string AuthorizationStatusId { get; set; }

        public DateTime? AdmissionVisitDate { get; set; }

        public DateTime? AuthorizationDate { get; set; }

        /// <summary>
        /// Nullable, so null can leave the count unspecified.
        /// </summary>
        public int? NumberOfAuthorizations { get; set; }

        public string ServiceCategory { get; set; }

        public string EncounterNotes { get; set; }
    }
}
