/*
 * Holds daily counts for one service (previous, admitted, transferred in and out, deaths,
 * discharged and remaining) together with lists of the day's admissions and discharges. The counts
 * are plain settable numbers, and nothing here ties them to the lists or to each other.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common.Models;
    using System.Collections.Generic;
    using System.Linq;
    using Brinotec.Common;

    public class AdmissionDischargeSummary : Model<long>
    {
        #region Constructor

        /// <summary>
        /// Both backing lists start empty so the getters can call ToList before any assignment.
        /// </summary>
        public AdmissionDischargeSummary()
        {
            this.todaysAdmissionList = new List<InpatientAdmission>();
            this.todaysDischargList = new List<InpatientAdmission>();
        }

        #endregion Constructor

        #region Properties

        public FacilityTreatingSpecialty Service { get; set; }
        public int PreviousAdmissions { get; set; }
        public int AdmittedToday { get; set; }
        public int TransferredIn { get; set; }
        public int TransferredOut { get; set; }
        public int Deaths { get; set; }
        public int DischargedToday { get; set; }
        public int RemainingAdmissions { get; set; }

        private IList<InpatientAdmission> todaysAdmissionList;
        /// <summary>
        /// Each read returns a new copy, so adding to the result leaves the stored list unchanged;
        /// assign a whole list to change it. A null assignment makes the next read throw.
        /// </summary>
        public List<InpatientAdmission> TodaysAdmissionList
        {
            get { return this.todaysAdmissionList.ToList(); }
            set { this.todaysAdmissionList = value; }
        }

        private IList<InpatientAdmission> todaysDischargList;
        /// <summary>
        /// Uses the same copy-on-read rule as TodaysAdmissionList.
        /// </summary>
        public List<InpatientAdmission> TodaysDischargList
        {
            get { return this.todaysDischargList.ToList(); }
            set { this.todaysDischargList = value; }
        }

        #endregion Properties
    }
}
