using System;
using System.Collections.Generic;
using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A patient (PATIENT) with the dates of his newest assignment of benefits and release of
    /// information, and his alternate resources.
    /// </summary>
    public class PatientBenefits : Model<string>
    {
        public string Name { get; set; }

        public DateTime? CurrentAobDate { get; set; }

        public DateTime? CurrentRoiDate { get; set; }

        private IList<AlternateResource> alternateResources = new List<AlternateResource>();

        public IList<AlternateResource> AlternateResources
        {
            get { return alternateResources; }
            set { alternateResources = value; }
        }
    }
}
