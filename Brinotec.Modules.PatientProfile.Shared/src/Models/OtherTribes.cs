using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A tribe of a patient besides the tribe of membership.
    /// </summary>
    public class OtherTribes : Model<string>
    {
        public Tribe OtherTribe { get; set; }
    }
}
