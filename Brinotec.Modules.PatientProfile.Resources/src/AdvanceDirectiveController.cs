/*
 * Returns one AdvanceDirective record for a string id. The injected query repository's GetById
 * does the lookup, and the controller adds no filtering or validation.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class AdvanceDirectiveController : ApiController
    {
        private readonly IQueryRepository repository;

        public AdvanceDirectiveController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [ApiDoc("Gets an Patient Advance Directive by id from the BMW.DATE_OF_ENTRY_9000040C9000040_11 table")]
        [ApiParameterDoc("id", "DATE_OF_ENTRY_9000040C9000040_11 IEN")]
        public Models.AdvanceDirective Get(string id)
        {
            // Whatever GetById yields for an unknown id goes straight back to the caller.
            return repository.GetById<Models.AdvanceDirective>(id);
        }
    }
}
