/*
 * Day-surgery record for a patient, keyed by a string ID, holding an Hrcn value, a
 * CommunityOfResidence value and a list of DaySurgeryDatetime entries.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using System;
    using Brinotec.Common;
    using System.Collections.Generic;
    using Brinotec.Common.Models;
    using System.Linq;

    public class DaySurgery : Model<string>
    {
        #region Constructor
        public DaySurgery()
        {
            daySurgeryDatetimes = new List<DaySurgeryDatetime>();
        }

        #endregion Constructor 

        #region Properties
        public Patient Patient { get; set; }
        public string Hrcn { get; set; }
        public DateTime CommunityOfResidence { get; set; }

        private IList<DaySurgeryDatetime> daySurgeryDatetimes;
        /// <summary>
        /// Each read returns a fresh copy, so edits to the result are lost; assign a whole list
        /// instead. The list starts empty, and assigning null makes the next read throw.
        /// </summary>
        public List<DaySurgeryDatetime> DaySurgeryDatetimes
        {
            get { return this.daySurgeryDatetimes.ToList(); }
            set { this.daySurgeryDatetimes = value; }
        }
        #endregion Properties
    }
}
