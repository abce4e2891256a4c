/*
 * Returns one ward location configuration by numeric id straight from the query repository.
 */
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class WardBedsController : ApiController
    {
        private readonly IQueryRepository repository;

        public WardBedsController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        public WardLocationConfiguration Get(long id)
        {
            return repository.GetById<WardLocationConfiguration>(id);
        }
    }
}
