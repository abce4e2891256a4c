using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A community the patient lived in before.
    /// </summary>
    public class PreviousCommunityModel : Model<string>
    {
        public Community Community { get; set; }

        public DateTime DateMoved { get; set; }
    }
}
