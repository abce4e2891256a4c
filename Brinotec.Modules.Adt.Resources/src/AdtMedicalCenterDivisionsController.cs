/*
 * Finds medical center divisions whose names start with a search term, or all divisions for
 * "~all", leaving further filtering and paging to [Queryable].
 */
using System;
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class AdtMedicalCenterDivisionsController : ApiController
    {
        private readonly IQueryRepository repository;

        public AdtMedicalCenterDivisionsController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [Queryable]
        [HttpGet]
        public IQueryable<AdtMedicalCenterDivision> Search(string search)
        {
            // Blank or null terms are rejected before the "~all" check, so every call must send
            // some text.
            if (string.IsNullOrWhiteSpace(search))
                throw new ArgumentNullException();

            // This is a prefix match on the trimmed, upper-cased term, so " 5w" is matched as
            // "5W".
            return search != "~all" ? repository.Query<AdtMedicalCenterDivision>().Where(x => x.Name.StartsWith(search.Trim().ToUpper())) : repository.Query<AdtMedicalCenterDivision>();
        }
    }
}
