/*
 * Lists a patient's incomplete charts that have no delete date; the Queryable attribute applies
 * OData options afterward.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class PatientIncompleteChartsController : ApiController
    {
        /// <summary>
        /// Repository is a public settable property, so it can be replaced after construction.
        /// </summary>
        public IQueryRepository Repository { get; set; }
        public PatientIncompleteChartsController(IQueryRepository repository)
        {
            Repository = repository;
        }

        [Queryable]
        public IQueryable<IncompleteChart> Get(string id)
        {
            return Repository.Query<IncompleteChart>().Where(x => x.Patient.ID == id && x.DeleteDate==null);
        }
    }
}
