/*
 * Message payload for adding a prior authorization, sent with its child contacts and its added
 * days or visits as two nested lists.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds a prior authorization of an encounter, with its first contacts and added days or visits.
    /// </summary>
    [MessageDoc("For adding a Prior Authorization")]
    public class AddPriorAuthorization : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        /// <summary>
        /// EncounterDate is the only non-nullable date here, so an unset one defaults to
        /// DateTime.MinValue.
        /// </summary>
        public DateTime EncounterDate { get; set; }

        public DateTime? AdmissionVisitDate { get; set; }

        public string AuthorizationTypeId { get; set; }

        public string AuthorizationStatusId { get; set; }

        public long? InsuranceCompanyId { get; set; }

        public DateTime? AuthorizationDate { get; set; }

        public string AuthorizationNumber { get; set; }

        /// <summary>
        /// A nullable count; ChangePriorAuthorizationStatus can change it later, together with the
        /// status, dates, service category and notes.
        /// </summary>
        public int? NumberOfAuthorizations { get; set; }

        public string ServiceCategory { get; set; }

        public string EncounterNotes { get; set; }

        /// <summary>
        /// Neither list has an initializer, so both are null unless the sender fills them, and code
        /// that reads them has to allow for null as well as for an empty list.
        /// </summary>
        public List<AddAuthorizationContact> Contacts { get; set; }

        public List<AddAdditionalDaysAuthorized> Visits { get; set; }
    }
}
