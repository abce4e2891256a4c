/*
 * Records one patient's place on a ResourceWaitingList, keyed by a string Id.
 * ResourceWaitingList.AddToWaitingList creates each entry and stamps who added it and when, along
 * with priority, recall date, provider and reason. Removal does not delete the entry. It sets
 * DateRemovedFromList, Resolution and UserWhoRemoved, and ResourceWaitingList treats an entry
 * without DateRemovedFromList as still open.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Scheduling.Models;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class PatientOnWaitingList : Entity<string>
    {
        /// <summary>
        /// Back-reference to the owning list, set when the entry is added.
        /// </summary>
        public virtual ResourceWaitingList WaitingList { get; set; }
        //--------------------------------------------//
        public virtual PatientEntity Patient { get; set; }
        //--------------------------------------------//
        public virtual WaitingListPriority Priority { get; set; }
        //--------------------------------------------//
        public virtual DateTime DateAddedToList { get; set; }
        //--------------------------------------------//
        public virtual Person UserWhoAdded { get; set; }
        //--------------------------------------------//
        public virtual DateTime? RecallDate { get; set; }
        //--------------------------------------------//
        public virtual Person Provider { get; set; }
        //--------------------------------------------//
        public virtual DateTime? DateRemovedFromList { get; set; }
        //--------------------------------------------//
        public virtual WaitingListReason Resolution { get; set; }
        //--------------------------------------------//
        public virtual WaitingListReason ReasonAddedToList { get; set; }
        //--------------------------------------------//
        public virtual Person UserWhoRemoved { get; set; }
        //--------------------------------------------//
        public virtual String Comments { get; set; }
    }
}
