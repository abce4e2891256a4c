using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A language with its census and ISO codes; Code "654" means the patient declined to answer.
    /// </summary>
    public class Languages : Model<string>
    {
        public string Name { get; set; }

        public string Code { get; set; }

        public string CensusCode { get; set; }

        public string Iso6391Code { get; set; }

        public string Iso6392Code { get; set; }

        public string DisplayName { get; set; }
    }
}
