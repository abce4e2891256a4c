/*
 * Holds one record of extra days or visits authorized under a prior authorization encounter. It
 * stores when the authorization was obtained, its reference number, the contact reached, and
 * notes. It has no behaviour: all members are virtual auto-properties.
 */
using System;
using Brinotec.Common.Services;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class AdditionalDaysAuthorizedEntity : AggregateRoot<string>
    {

        public virtual PriorAuthorizationEncounter AuthorizationEncounter { get; set; }
        public virtual DateTime DateAuthObtained { get; set; }
        public virtual string ReferenceNumber { get; set; }
        public virtual string ContactPerson { get; set; }
        public virtual string ContactPhone { get; set; }
        public virtual string ContactEmail { get; set; }
        public virtual string ContactFax { get; set; }
        /// <summary>
        /// The counts are nullable, so "no figure recorded" stays distinct from zero days or zero
        /// visits.
        /// </summary>
        public virtual int? NumberOfDaysAuthorized { get; set; }
        public virtual int? NumberOfVisitsAuthorized { get; set; }
        public virtual string AdditionalDaysNotes { get; set; }
    }
}
