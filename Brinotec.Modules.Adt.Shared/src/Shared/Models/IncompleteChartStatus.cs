/*
 * Per-location chart counts keyed by a DateTime: how many charts were discharged, coded, not
 * coded, exported and in error.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using System;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class IncompleteChartStatus : Brinotec.Common.Model<System.DateTime>
    {
        public long Location { get; set; }

        public int Discharged { get; set; }

        public int Coded { get; set; }

        public int NotCoded { get; set; }

        public int Exported { get; set; }

        public int Errors { get; set; }
    }
}
