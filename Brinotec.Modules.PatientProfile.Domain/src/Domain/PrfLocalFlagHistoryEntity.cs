/*
 * Logs an edit of a local flag: which flag, when, by whom and why. AddLocalFlagHistory records the
 * flag's creation with a fixed reason text. UpdateLocalFlagHisotry overwrites the time, user and
 * reason in place, so an entry keeps only its latest edit.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.PatientProfile.Domain.Events;
using System;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PrfLocalFlagHistoryEntity : AggregateRoot<long>
    {

        #region Object Properties

        public virtual String Number { get; set; }
        public virtual PrfLocalFlagEntity FlagName { get; set; }
        public virtual DateTime FlagEditDateTime { get; set; }
        public virtual Person EnterededEditedBy { get; set; }
        public virtual string EditReason { get; set; }
        #endregion

        #region Members

        public virtual void AddLocalFlagHistory(PrfLocalFlagEntity flagName, Person enteredEditedBy)
        {
            FlagName = flagName;
            // DateTime.Now gives the machine's local time, not UTC.
            FlagEditDateTime = DateTime.Now;
            EnterededEditedBy = enteredEditedBy;
            EditReason = "New Local Flag Added";
        }

        /// <summary>
        /// FlagName is left unchanged, so the entry stays tied to the same flag.
        /// </summary>
        public virtual void UpdateLocalFlagHisotry(Person user, string editReason)
        {
            FlagEditDateTime = DateTime.Now;
            EnterededEditedBy = user;
            EditReason = editReason;
        }
        #endregion

        public PrfLocalFlagHistoryEntity()
        {
        }
    }
}
