using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// An eligibility modifier held by a patient.
    /// </summary>
    public class EligibilityModifierReason : Model<string>
    {
        public EligibilityModifiers EligibilityModifier { get; set; }
    }
}
