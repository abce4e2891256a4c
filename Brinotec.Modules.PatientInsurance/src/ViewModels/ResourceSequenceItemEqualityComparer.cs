/*
 * Decides whether two model entries are the same resource sequence item, matching by identifier
 * when one is set and otherwise by insurer, coverage type, priority date and entry date.
 */
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    public class ResourceSequenceItemEqualityComparer : IEqualityComparer<Model<string>>
    {
        public bool Equals(Model<string> x, Model<string> y)
        {
            // Both arguments must be ResourceSequenceItem instances; any other model type makes
            // the cast throw.
            var xRs = (ResourceSequenceItem) x;
            var yRs = (ResourceSequenceItem) y;

            if (!string.IsNullOrWhiteSpace(xRs.ID))
                return xRs.ID == yRs.ID;

            return xRs.Insurer == yRs.Insurer
                && xRs.CoverageType == yRs.CoverageType
                && xRs.EffectiveDateOfPriority == yRs.EffectiveDateOfPriority
                && xRs.DateOfEntry == yRs.DateOfEntry;
        }

        public int GetHashCode(Model<string> obj)
        {
            return obj.GetHashCode();
        }
    }
}
