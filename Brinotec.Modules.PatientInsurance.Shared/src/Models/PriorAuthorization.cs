/*
 * Holds one prior authorization tied to a patient's encounter: the authorization type, insurer,
 * number, authorized day and visit counts, status and notes, plus lists of contacts and extra
 * authorized days.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A prior authorization of a patient's encounter (AG_PRIOR_AUTHORIZATIONS_VIEW) with its contacts
    /// and added days.
    /// </summary>
    public class PriorAuthorization : Model<string>
    {
        /// <summary>
        /// PatientId is kept beside the Patient reference, and nothing here keeps the two in step.
        /// </summary>
        public string PatientId { get; set; }

        public Patient Patient { get; set; }

        public DateTime EncounterDate { get; set; }

        public DateTime? AdmissionVisitDate { get; set; }

        public AuthorizationType AuthorizationType { get; set; }

        public Insurer InsuranceCompany { get; set; }

        public DateTime? AuthorizationDate { get; set; }

        public string AuthorizationNumber { get; set; }

        /// <summary>
        /// Both counts are nullable, so null means no count was recorded, which is distinct from
        /// zero.
        /// </summary>
        public int? AuthorizedDays { get; set; }

        public int? AuthorizedVisits { get; set; }

        public string ServiceCategory { get; set; }

        public AuthorizationStatus AuthorizationStatus { get; set; }

        public string EncounterNotes { get; set; }

        /// <summary>
        /// Both lists start empty, so a new object never returns null for them. Each setter
        /// replaces the whole list and accepts null.
        /// </summary>
        private IList<AuthorizationContact> authorizationContacts = new List<AuthorizationContact>();

        public IList<AuthorizationContact> AuthorizationContacts
        {
            get { return authorizationContacts; }
            set { authorizationContacts = value; }
        }

        private IList<AdditionalDaysAuthorized> additionalDaysAuthorized = new List<AdditionalDaysAuthorized>();

        public IList<AdditionalDaysAuthorized> AdditionalDaysAuthorized
        {
            get { return additionalDaysAuthorized; }
            set { additionalDaysAuthorized = value; }
        }
    }
}
