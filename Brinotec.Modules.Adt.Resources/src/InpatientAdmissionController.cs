/*
 * Returns one inpatient admission by numeric id straight from the query repository, with no
 * facility restriction.
 */
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class InpatientAdmissionController : ApiController
    {
        private readonly IQueryRepository repository;

        public InpatientAdmissionController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Whatever GetById yields for an unknown id is returned unchanged.
        /// </summary>
        public InpatientAdmission Get(long id)
        {
            return repository.GetById<InpatientAdmission>(id);
        }
    }
}
