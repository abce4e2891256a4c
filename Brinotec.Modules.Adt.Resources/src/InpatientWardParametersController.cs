/*
 * Returns the parameters stored for a ward, and the service's defaults when that ward has none.
 */
using System.Web.Http;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class InpatientWardParametersController : ApiController
    {
        private readonly IInpatientWardParametersService service;

        public InpatientWardParametersController(IInpatientWardParametersService service)
        {
            this.service = service;
        }

        public InpatientWardParameters Get(long id)
        {
            // A null from ParametersForWard, such as for an id with no stored parameters, makes
            // the call fall back to DefaultParameters.
            return service.ParametersForWard(id) ?? service.DefaultParameters();
        }
    }
}
