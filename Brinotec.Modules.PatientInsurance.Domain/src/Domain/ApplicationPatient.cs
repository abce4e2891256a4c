/*
 * Links a patient, keyed by a long id, to its list of patient applications, and hands out the
 * first one or a fresh one for callers that add application data.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Common.Services;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class ApplicationPatient:AggregateRoot<long> 
    {
        public ApplicationPatient()
        {
            // Starts empty so GetPatientApplication can read Count at once.
            PatientApplications = new List<PatientApplications>();
        }
       
        
        public virtual IList<PatientApplications> PatientApplications { get; set; } 
        /// <summary>
        /// Returns the first entry when the list has any. Otherwise it returns a new
        /// PatientApplications that points back to this patient but is not added to the list here.
        /// </summary>
        public virtual PatientApplications GetPatientApplication()
        {
            if (PatientApplications.Count > 0) return PatientApplications[0];
            return new PatientApplications { Patient = this };
        }
    }
}
