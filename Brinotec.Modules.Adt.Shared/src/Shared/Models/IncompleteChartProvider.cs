/*
 * One provider's deficiency on an incomplete chart; its status string decides whether
 * IncompleteChart counts it as active, complete or neither.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using System;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class IncompleteChartProvider : Brinotec.Common.Model<string>
    {
        public Brinotec.Common.Models.Person Provider { get; set; }

        public string ProviderName { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.ChartDeficiency ChartDeficiency { get; set; }

        public System.Nullable<System.DateTime> DateResolved { get; set; }

        public System.DateTime DateDelinquent { get; set; }

        public string CompletionTime { get; set; }

        public string ResolutionStatus { get; set; }

        public System.Nullable<System.DateTime> DateDeleted { get; set; }

        public string DeleteReason { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// The comparison ignores case. Any non-null status other than "deleted" is active, so a
        /// null status leaves the entry out of every count.
        /// </summary>
        public bool IsChartActive
        {
            get
            {
                return this.ResolutionStatus != null && this.ResolutionStatus.ToUpper() != "DELETED";
            }
        }

        /// <summary>
        /// Checks IsChartActive first, which also rules out a null status before ToUpper is called
        /// here.
        /// </summary>
        public bool IsChartComplete
        {
            get
            {
                return this.IsChartActive && this.ResolutionStatus.ToUpper() == "RESOLVED";
            }
        }
    }
}
