using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// One race of a patient with the method it was collected by.
    /// </summary>
    public class RaceInformation : Model<string>
    {
        public string RaceId { get; set; }

        public string RaceName { get; set; }

        public string CollectionMethodId { get; set; }

        public string CollectionMethodName { get; set; }
    }
}
