using System;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// The date a patient released his information (RELEASE_OF_INFORMATION).
    /// </summary>
    public class ReleaseOfInformation : Model<string>
    {
        public Patient Patient { get; set; }

        public DateTime ReleaseOfInformationDate { get; set; }
    }
}
