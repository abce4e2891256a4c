/*
 * A named reason for lodging, grouped by a LodgingReasonType; PatientMovement.ReasonForLodging
 * holds one of these.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using System;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class LodgingReason : Brinotec.Common.Model<long>
    {
        public string Name { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.LodgingReasonType Type { get; set; }
    }
}
