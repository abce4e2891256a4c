/*
 * Searches chart deficiencies by name prefix, or returns all of them for "~all", with [Queryable]
 * applying further OData options.
 */
using System;
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class ChartDeficienciesController : ApiController
    {
        private readonly IQueryRepository repository;

        public ChartDeficienciesController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [Queryable]
        [HttpGet]
        public IQueryable<ChartDeficiency> Search(string search)
        {
            // Decoding comes first, so the blank check and the "~all" comparison both see the
            // decoded text; unlike the other searches here, the term is not trimmed.
            search = DataEncoder.DecodeParameter(search);
            if (string.IsNullOrWhiteSpace(search))
                throw new ArgumentNullException("search");

            return search != "~all" ? repository.Query<ChartDeficiency>().Where(x => x.Name.StartsWith(search.ToUpper())) : repository.Query<ChartDeficiency>();
        }
    }
}
