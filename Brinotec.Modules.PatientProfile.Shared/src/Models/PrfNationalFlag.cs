using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A national patient record flag.
    /// </summary>
    public class PrfNationalFlag : Model<long>
    {
        public string Name { get; set; }

        public bool Status { get; set; }
    }
}
