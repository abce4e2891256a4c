using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// One ethnicity of a patient with the method it was collected by.
    /// </summary>
    public class EthnicityInformation : Model<string>
    {
        public string EthnicityId { get; set; }

        public string EthnicityName { get; set; }

        public string CollectionMethodId { get; set; }

        public string CollectionMethodName { get; set; }
    }
}
