/*
 * Exposes the single system-parameters record for the current connection.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Common.Resources
{
    public class SystemParametersController : ApiController
    {
        private readonly IQueryRepository repository;

        public SystemParametersController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [ApiDoc("Gets the system parameters from the BMW.KERNEL_SYSTEM_PARAMETERS table")]
        public SystemParameters Get() { return repository.Query<SystemParameters>().FirstOrDefault(); }
    }
}
