/*
 * Serves guarantor insurers by string ID, or by a prefix search on encoded name text, with ~all
 * returning the whole set.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Resources
{
    public class GuarantorInsurerController : ApiController
    {
        #region Injectable
            private readonly IQueryRepository repository;

            public GuarantorInsurerController(IQueryRepository repository)
            {
                this.repository = repository;
            }
        #endregion

        [ApiDoc("Gets a guarantor insurer by id from the BMW.AG_GUARANTOR_INSURER_VIEW table")]
        [ApiParameterDoc("id", "AG_GUARANTOR_INSURER_VIEW IEN")]
        public GuarantorInsurer Get(string id)
        {
            // The string id is passed to GetById unconverted.
            return repository.GetById<GuarantorInsurer>(id);
        }
        
        [Queryable]
        [HttpGet]
        [ApiDoc("Get an IQueryable of guarantor insurers from the BMW.AG_GUARANTOR_INSURER_VIEW table")]
        [ApiParameterDoc("search", "Two of more character string")]
        public IQueryable<GuarantorInsurer> Search(string search)
        {
                // Unlike the employer group search, this text is not trimmed; it is decoded and
                // upper-cased before the prefix match.
                search = Brinotec.Infrastructure.Util.DataEncoder.DecodeParameter(search);
                // The check runs on the decoded text, and nothing is trimmed, so only text that
                // decodes to exactly ~all, with no surrounding spaces, returns everything.
                if (search != "~all")
            {
                // Only the search text is upper-cased. For example, "blue" becomes "BLUE" and
                // matches names beginning with BLUE, and any leading space in the decoded text
                // stays part of the prefix.
                return repository.Query<GuarantorInsurer>()
                                    .Where(a => a.Name.StartsWith(search.ToUpper()));
            }
            return repository.Query<GuarantorInsurer>();
        }
    }
}
