/*
 * Models one prior-authorization encounter keyed by string, together with its contact log and its
 * grants of additional authorization. Both child lists start empty in the constructor and grow
 * only through AddAuthorizationContact and AddAdditionalDaysAuthorized, each of which links the
 * new child back to this encounter. UpdatePriorAuthorization and AddAdditionalDaysAuthorized both
 * read AuthorizationType.Id, so AuthorizationType must be set before either is called.
 */
using System;
using System.Collections.Generic;

using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class PriorAuthorizationEncounter : AggregateRoot<string>
    {
        public PriorAuthorizationEncounter()
        {
            AdditionalDaysAuthorizeds = new List<AdditionalDaysAuthorizedEntity>();
            AuthorizationContacts = new List<AuthorizationContactEntity>();
        }

        public virtual PatientPriorAuthorization PatientPriorAuthorization { get; set; }
        public virtual DateTime EncounterDate { get; set; }
        public virtual DateTime? AdmissionVisitDate { get; set; }
        public virtual AuthorizationType AuthorizationType { get; set; }
        public virtual Insurer InsuranceCompany { get; set; }
        public virtual DateTime? PreAuthDate { get; set; }
        public virtual string PreAuthNumber { get; set; }
        /// <summary>
        /// The counts are kept as strings. UpdatePriorAuthorization writes them from an int?
        /// through ToString, so a count of 12 is stored as "12".
        /// </summary>
        public virtual string AuthorizedDays { get; set; }
        public virtual string MaxDollarAmount { get; set; }
        public virtual string AuthorizedVisits { get; set; }
        public virtual AuthorizationStatus AuthorizationStatus { get; set; }
        public virtual string EncounterNotes { get; set; }
        public virtual string ServiceCategory { get; set; }
        public virtual IList<AuthorizationContactEntity> AuthorizationContacts { get; set; }

        public virtual IList<AdditionalDaysAuthorizedEntity> AdditionalDaysAuthorizeds { get; set; }

        /// <summary>
        /// Sets the status and authorization date, then routes the count by type. When
        /// AuthorizationType.Id equals "OP", the count goes to AuthorizedVisits and ServiceCategory
        /// is replaced; any other Id puts the count in AuthorizedDays. The field of the branch not
        /// taken keeps its old value, while a null count writes null and clears the value in the
        /// branch taken. Example: for type "OP" with count 3, AuthorizedVisits becomes "3" and
        /// AuthorizedDays is left as it was.
        /// </summary>
        public virtual void UpdatePriorAuthorization(string priorAuthEncounterId, DateTime? admissionVisitDate, 
                                DateTime? authorizationDate, int? numberOfAuthorizations, string serviceCategory,
                                AuthorizationStatus authorizationStatus)
        {
            AuthorizationStatus = authorizationStatus;
            AdmissionVisitDate = admissionVisitDate;
            PreAuthDate = authorizationDate;

            if (AuthorizationType.Id.Equals("OP"))
            {
                AuthorizedVisits = numberOfAuthorizations.HasValue ? numberOfAuthorizations.ToString() : null;
                ServiceCategory = serviceCategory;
            }
            else
            {
                AuthorizedDays = numberOfAuthorizations.HasValue ? numberOfAuthorizations.ToString() : null;
                AdmissionVisitDate = admissionVisitDate;
            }
        }

        /// <summary>
        /// Builds a contact that points back to this encounter, appends it and returns it. Email,
        /// fax and phone default to null, and there is no duplicate check, so repeated calls add
        /// repeated contacts.
        /// </summary>
        public virtual AuthorizationContactEntity AddAuthorizationContact(DateTime contactDate, string contactPerson, string contactEmail = null,
                                        string contactFax = null, string contactPhone = null)
        {
            var authorizationContact = new AuthorizationContactEntity
                    {
                        AuthorizationEncounter = this,
                        ContactDate = contactDate,
                        ContactPerson = contactPerson,
                        ContactEmail = contactEmail,
                        ContactFax = contactFax,
                        ContactPhone = contactPhone
                    };

            AuthorizationContacts.Add(authorizationContact);

            return authorizationContact;
        }

        /// <summary>
        /// Uses the same type routing as UpdatePriorAuthorization: an "OP" encounter records
        /// numberOfAuthorizations as visits, any other type records it as days. The other count is
        /// not set here. Each call appends a new record, and earlier grants are neither summed nor
        /// replaced.
        /// </summary>
        public virtual AdditionalDaysAuthorizedEntity AddAdditionalDaysAuthorized(DateTime dateAuthObtained, string referenceNumber,
                                                string contactPerson, int numberOfAuthorizations)
        {
            var additionalDays = new AdditionalDaysAuthorizedEntity
                     {
                         AuthorizationEncounter = this,
                         DateAuthObtained = dateAuthObtained,
                         ReferenceNumber = referenceNumber,
                         ContactPerson = contactPerson
                     };
            if (AuthorizationType.Id.Equals("OP"))
            {
                additionalDays.NumberOfVisitsAuthorized = numberOfAuthorizations;
            }
            else
            {
                additionalDays.NumberOfDaysAuthorized = numberOfAuthorizations;
            }

            AdditionalDaysAuthorizeds.Add(additionalDays);

            return additionalDays;
        }
    }
}
