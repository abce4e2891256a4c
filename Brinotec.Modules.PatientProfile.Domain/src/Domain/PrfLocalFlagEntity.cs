/*
 * Defines a locally maintained record flag with a name, active status, type, review-frequency and
 * notification day counts, and a description. AddLocalFlag sets every field and raises no event.
 * ChangeLocalFlagHistory edits everything except name and type, then raises LocalFlagChanged with
 * this Id and the edit reason.
 */
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.PatientProfile.Domain.Events;
using System;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PrfLocalFlagEntity : AggregateRoot<long>
    {
        #region Object Properties 
        public virtual string Name { get; set; }
        public virtual bool Status { get; set; }
        public virtual PrfType Type { get; set; }
        public virtual int ReviewFrequencyDays { get; set; }
        public virtual int NotificationDays { get; set; }
        public virtual string Description { get; set; }
        #endregion

        #region Members

        public virtual void AddLocalFlag(string name, bool status, PrfType type, int reviewFrequencyDays, int notificationDays, string description)
        {
            Name = name;
            Status = status;
            Type = type;
            ReviewFrequencyDays = reviewFrequencyDays;
            NotificationDays = notificationDays;
            Description = description;
        }

        /// <summary>
        /// The edit reason is not stored on the flag; it travels only in the raised event, which
        /// fires even when no value changed. The day counts are taken as given, with no range
        /// check.
        /// </summary>
        public virtual void ChangeLocalFlagHistory(bool status, int reviewFrequencyDays, int notificationDays, string descritption, string editReason)
        {
            Status = status;
            ReviewFrequencyDays = reviewFrequencyDays;
            NotificationDays = notificationDays;
            // A null, empty or whitespace-only description keeps the current one, so the
            // description cannot be cleared through this method.
            if(!string.IsNullOrWhiteSpace(descritption))
            {
                Description = descritption;
            }
            DomainEvents.Raise(new LocalFlagChanged
            {
                LocalFlagId = this.Id,
                EditReason = editReason
            });
        }

        #endregion


        public PrfLocalFlagEntity()
        {
        }
    }
}
