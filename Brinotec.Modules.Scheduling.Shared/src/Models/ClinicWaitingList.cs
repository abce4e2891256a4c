using System;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A patient waiting for a clinic, as the waiting list view shows it.
    /// </summary>
    public class ClinicWaitingList : Model<string>
    {
        public HospitalLocation Clinic { get; set; }

        public PatientBanner Patient { get; set; }

        public WaitingListPriority Priority { get; set; }

        public DateTime DateAddedToList { get; set; }

        public DateTime RecallDate { get; set; }

        public Person Provider { get; set; }

        public DateTime? DateRemovedFromList { get; set; }

        public WaitingListReason ReasonAddedToList { get; set; }

        public string Comments { get; set; }

        public bool IsInfoWindowOpen { get; set; }
    }
}
