using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A patient residence for pharmacy benefits, keyed by its IEN as text.
    /// </summary>
    public class PatientResidence : Model<string>, IReferenceData
    {
        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }

        public bool PharmacyBenefit { get; set; }

        string IReferenceData.Id
        {
            get { return ID; }
            set { ID = value; }
        }
    }
}
