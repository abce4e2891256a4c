/*
 * Records one patient's entry on a waiting list: the patient, priority, who added them and when,
 * an optional recall date and provider, and, once removed, the removal date, the user who removed
 * them and the resolution. Resolution and ReasonAddedToList share the WaitingListReason type.
 */
namespace Brinotec.Modules.Scheduling.Models
{
    using System;

    using Brinotec.Common;
    using Brinotec.Common.Models;


    using FluentDateTime;

    public class WaitingListItem : Model<string>
    {
        public Patient Patient { get; set; }

        public DateTime DateOfBirth { get; set; }

        public string HRCN { get; set; }

        public WaitingListPriority Priority { get; set; }

        public DateTime DateAddedToList { get; set; }

        public Person UserWhoAdded { get; set; }

        public DateTime? RecallDate { get; set; }

        public Person Provider { get; set; }

        public DateTime? DateRemovedFromList { get; set; }

        public WaitingListReason Resolution { get; set; }

        public WaitingListReason ReasonAddedToList { get; set; }

        public Person UserWhoRemoved { get; set; }

        public string Comments { get; set; }
    }
}
