/*
 * Describes a national record flag with the same fields as the local flag, but as a plain Entity
 * with no methods and no events. It changes only through its property setters.
 */
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Models;
using System;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PrfNationalFlagEntity : Entity<long>
    {

        #region Object Properties 
        public virtual string Name { get; set; }
        public virtual bool Status { get; set; }
        public virtual PrfType Type { get; set; }
        public virtual int ReviewFrequencyDays { get; set; }
        public virtual int NotificationDays { get; set; }
        public virtual string Description { get; set; }
        #endregion

        public PrfNationalFlagEntity()
        {
        }
    }
}
