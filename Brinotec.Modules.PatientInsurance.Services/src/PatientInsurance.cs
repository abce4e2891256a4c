/*
 * Thin lookups over the query repository. It returns default reference rows fetched by fixed ids
 * and an application status by id. It checks whether a patient's first MEDICARE or RAIL ROAD
 * resource is active, and whether a different insurer already has a given name. Nothing is cached;
 * each call runs its own query.
 */
using System.Linq;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Services
{
    public class PatientInsurance : IPatientInsurance
    {
        private readonly IQueryRepository repository;

        public PatientInsurance(IQueryRepository repository)
        {
            this.repository = repository;
        }

        public OverallStatusOfApplication DefaultOverallStatus()
        {
            return this.repository.Query<OverallStatusOfApplication>().Where(x => x.Id == "P").FirstOrDefault();
        }

        public Brinotec.Common.Models.EmploymentStatus DefaultEmploymentStatus()
        {
            return this.repository.Query<Brinotec.Common.Models.EmploymentStatus>().Where(x => x.Id == "9").FirstOrDefault();
        }

        public ApplicationStatus GetApplicationStatus(string statusId)
        {
            // "RE" is looked up as status "D"; every other id is used unchanged, and an unknown id
            // yields null.
            if(statusId == "RE")
            {
                statusId = "D";
            }
            return this.repository.Query<ApplicationStatus>().Where(x => x.Id == statusId).FirstOrDefault();
        }

        /// <summary>
        ///  Does the patient has Medicare resource active
        /// </summary>
        /// <param name="patientId">the selected patient id </param>
        /// <returns>return boolean</returns>
        public bool DoesPatientHaveActiveMedicareResource(string patientId)
        {
            // Only the first matching MEDICARE row is examined, so the result is false if that row
            // is inactive even when another row is active.
            var resourceList = repository.Query<AlternateResource>().Where(x => x.Patient == patientId && x.Type == "MEDICARE").FirstOrDefault();
            return resourceList != null && resourceList.Active;
        }

        public bool DoesPatientHaveActiveRailRoadResource(string patientId)
        {
            var resourceList = repository.Query<AlternateResource>().Where(x => x.Patient == patientId && x.Type == "RAIL ROAD").FirstOrDefault();
            return resourceList != null && resourceList.Active;
        }

        public bool IsInsurerExist(string name, long entityid)
        {
            // Excludes the record whose ID is entityid, so an insurer keeping its own name does
            // not count as a duplicate of itself.
            return this.repository.Query<Insurer>().Where(x => x.Name.Equals(name) && x.ID != entityid).Count() > 0;
        }
    }
}
