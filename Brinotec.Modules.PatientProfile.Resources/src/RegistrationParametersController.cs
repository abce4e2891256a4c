/*
 * Returns the registration parameters for an institution id, falling back to the service's
 * defaults.
 */
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Services;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class RegistrationParametersController : ApiController
    {
        readonly IRegistrationParametersService service;

        public RegistrationParametersController(IRegistrationParametersService service)
        {
            this.service = service;
        }

        [ApiDoc("Gets registration parameters by institution id from the BMW.REGISTRATION_PARAMETERS table")]
        [ApiParameterDoc("id", "INSTITUTION IEN")]
        public RegistrationParameters Get(string id)
        {
            // The defaults are used whenever the institution lookup returns null, so an
            // institution with no parameters of its own still gets the default set.
            return service.ParametersForInstitution(id) ?? service.DefaultParameters();
        }
    }
}
