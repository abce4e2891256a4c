/*
 * Keeps a patient's prior authorization encounters. AddPriorAuthorization fills the shared fields,
 * then chooses which count and detail fields to set based on the authorization type.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class PatientPriorAuthorization:AggregateRoot<long>
    {
        public PatientPriorAuthorization()
        {
            PriorAuthorizationEncounters = new List<PriorAuthorizationEncounter>();
        }
        [UsedImplicitly]
        public virtual Patient Patient { get; set; }

        public virtual IList<PriorAuthorizationEncounter> PriorAuthorizationEncounters { get; set; }


        public virtual PriorAuthorizationEncounter AddPriorAuthorization(
            DateTime encounterDate,
            DateTime? admissionVisitDate,
            AuthorizationType authorizationType,
            Insurer insurer,
            DateTime? authorizationDate,
            string authorizationNumber,
            int? numberOfAuthorizations,
            string serviceCategory,
            AuthorizationStatus authorizationStatus)
        {
            var paEncounter = new PriorAuthorizationEncounter
            {
                PatientPriorAuthorization = this,
                EncounterDate = encounterDate,
                AuthorizationType = authorizationType,
                InsuranceCompany = insurer,
                PreAuthDate = authorizationDate,
                PreAuthNumber = authorizationNumber,
                AuthorizationStatus = authorizationStatus,
                AdmissionVisitDate = admissionVisitDate
            };

            // The comparison is ordinal and case-sensitive, so only an Id of exactly "OP" takes
            // this branch.
            if (authorizationType.Id.Equals("OP"))
            {
                // The count is stored as text, so 3 becomes "3" and a missing count stays null. On
                // this branch AuthorizedDays is left unset.
                paEncounter.AuthorizedVisits = !numberOfAuthorizations.HasValue ? null : numberOfAuthorizations.ToString();
                paEncounter.ServiceCategory = serviceCategory;
            }
            else
            {
                // For any other type the same count goes to AuthorizedDays and ServiceCategory is
                // dropped. AdmissionVisitDate is already set by the initializer, so this
                // assignment changes nothing.
                paEncounter.AuthorizedDays = !numberOfAuthorizations.HasValue ? null : numberOfAuthorizations.ToString();
                paEncounter.AdmissionVisitDate = admissionVisitDate;
            }

            PriorAuthorizationEncounters.Add(paEncounter);

            return paEncounter;
        }
    }
}
