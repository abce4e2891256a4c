/*
 * Returns the whole gender identity list as a List, leaving out the entries coded UNK, ASKU and
 * OTH. It takes no id or search input.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class GenderIdentityController : ApiController
    {
        private readonly IQueryRepository repository;

        public GenderIdentityController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [ApiDoc("Gets an Gender Identity from ")]
        public List<Models.GenderIdentity> Get()
        {
            // ToList runs the query here, so callers receive a fixed list rather than a composable
            // query.
            return repository.Query<Models.GenderIdentity>().Where(x=>x.Code!="UNK" && x.Code!="ASKU" && x.Code!="OTH").ToList();
        }
    }
}
