/*
 * Records a period when beds, or a whole ward, are out of service. It holds the reason, the return
 * date, and how the period shows on displays and on bed status reports.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using System;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class OutOfService : Brinotec.Common.Model<string>
    {
        public System.DateTime OutOfServiceDate { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.MasOutOfService Reason { get; set; }

        public string Comment { get; set; }

        public System.DateTime ReturnToServiceDate { get; set; }

        public System.DateTime OosDisplayEndDate { get; set; }

        public bool IsEntireWardOutOfService { get; set; }

        public bool DisplayOosOnGl { get; set; }

        public bool ShowOnBedStatusReport { get; set; }

        public bool IncludeStatsOnBedStatus { get; set; }

        public System.DateTime BedStatusDisplayEndDate { get; set; }

        /// <summary>
        /// Bed count for the period. It is stored alongside IsEntireWardOutOfService, and neither
        /// value is derived from the other.
        /// </summary>
        public int NumberOfBedsOos { get; set; }
    }
}
