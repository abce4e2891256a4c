/*
 * Looks up category prioritizing sequences either singly by numeric ID or as a per-patient query.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Resources
{
    public class CategoryPrioritizingSequenceController : ApiController
    {
        #region Injectable
            private readonly IQueryRepository repository;
            public CategoryPrioritizingSequenceController(IQueryRepository repository)
            {
                this.repository = repository;
            }
        #endregion

        public CategoryPrioritizingSequence Get(long id)
        {
            // FirstOrDefault runs the query immediately and returns null when no row has this ID,
            // so a missing record comes back as a null result.
            return repository.Query<CategoryPrioritizingSequence>().FirstOrDefault(x => x.ID == id);
        }

        [Queryable]          
        [HttpGet]
        public IQueryable<CategoryPrioritizingSequence> Search(string search)
        {
            // Unlike Get, this matches on the PatientId string and stays unexecuted, so further
            // query composition still applies.
            return repository.Query<CategoryPrioritizingSequence>().Where(x => x.PatientId == search);
        }
    }
}
