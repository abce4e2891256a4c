using System;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// A date from which a treating specialty is active or inactive.
    /// </summary>
    public class FacilityTreatingSpecialtyEffectiveDate : Model<string>
    {
        public DateTime EffectiveDate { get; set; }

        public bool Active { get; set; }
    }
}
