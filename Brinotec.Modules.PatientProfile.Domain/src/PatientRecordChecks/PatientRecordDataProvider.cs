/*
 * Gives the record checks their data: patients from the domain repository, and registration
 * parameters for the facility of the current request.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Services;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    public class PatientRecordDataProvider
    {
        readonly IDomainRepository repository;
        readonly RequestContext requestContext;
        readonly IRegistrationParametersService service;

        public PatientRecordDataProvider(IDomainRepository repository, RequestContext requestContext, IRegistrationParametersService service)
        {
            this.repository = repository;
            this.requestContext = requestContext;
            this.service = service;
        }

        /// <summary>
        /// Each call goes to the repository; the checks shown call it once per Verify.
        /// </summary>
        public Patient GetPatient(long patientId)
        {
            return repository.GetById<Patient>(patientId);
        }

        public RegistrationParameters GetRegistrationParameters()
        {
            // Facility-specific parameters take priority. When the service returns null for the
            // facility, the defaults are used instead, so callers here read properties off the
            // result without a null test.
            RegistrationParameters parameters = service.ParametersForInstitution(requestContext.Facility);
            if (parameters == null)
            {
                parameters = service.DefaultParameters();
            }
            return parameters;
        }
    }
}
