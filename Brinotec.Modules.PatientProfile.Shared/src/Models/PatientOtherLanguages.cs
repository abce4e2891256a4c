using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A language the patient speaks besides the primary one.
    /// </summary>
    public class PatientOtherLanguages : Model<string>
    {
        public Languages OtherLanguageSpoken { get; set; }
    }
}
