/*
 * Records a community a patient lived in before, with the move date and the date it was added to
 * file. IEN is typed DateTime, and all three dates are non-nullable.
 */
using System;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PreviousCommunity : AggregateRoot<string>
    {
        public PreviousCommunity()
        {
        }

        #region Object Properties

        public virtual DateTime IEN { get; set; }
        public virtual DateTime DateMoved { get; set; }
        public virtual DateTime DateAddedToFile { get; set; }
        public virtual Models.Community Community { get; set; }
        public virtual Patient Patient { get; set; }

        #endregion

    }
}
