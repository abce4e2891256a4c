/*
 * Serves coverage types by ID or through a search whose meaning depends on the text. A number
 * selects coverage types by insurer ID, the marker ~all returns everything, and any other text is
 * treated as an insurer-name prefix.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Resources
{
    public class CoverageTypeController : ApiController
    {
        #region Injectable
            private readonly IQueryRepository repository;

            public CoverageTypeController(IQueryRepository repository)
            {
                this.repository = repository;
            }
        #endregion

        [ApiDoc("Gets a coverage type by id from the BMW.COVERAGE_TYPE table")]
        [ApiParameterDoc("id", "BMW.COVERAGE_TYPE IEN")]
        public CoverageType Get(string id)
        {
            // Convert.ToInt64 throws FormatException for non-numeric text before the repository is
            // reached, and converts a null id to 0.
            return repository.GetById<CoverageType>(System.Convert.ToInt64(id));
        }

        [Queryable]
        [HttpGet]
        [ApiDoc("Gets an IQueryable of coverage type from the BMW.COVERAGE_TYPE table")]
        [ApiParameterDoc("search", "Two or more character string")]
        public IQueryable<CoverageType> Search(string search)
        {
            long insurerId;
            // Numeric text takes priority over name matching, so a search of "42" returns coverage
            // types of insurer 42 and never those of an insurer whose name begins with 42.
            if (long.TryParse(search, out insurerId))
            {
                return repository.Query<CoverageType>().Where(x => x.Insurer.ID == insurerId);
            }

            if (search != "~all")
                {
                    // The prefix is used exactly as passed, with no decoding, trimming or
                    // upper-casing, unlike the employer group and guarantor insurer searches.
                    return repository.Query<CoverageType>().Where(x => x.Insurer.Name.StartsWith(search));
                }
            return repository.Query<CoverageType>();
        }
    }
}
