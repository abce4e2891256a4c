using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientInsurance.Resources {
    public class InsurerController : ApiController {
        #region private members
        private readonly IQueryRepository repository;
        #endregion

        #region ctor
        public InsurerController(IQueryRepository repository) {
            this.repository = repository;
        }
        #endregion

        #region public members

        /// <summary>
        /// Gets an insurer by id
        /// </summary>
        /// <param name="id">The id of the insurer.</param>
        /// <returns>The insurer found using the id</returns>
        [ApiDoc("Gets an insurer by id from the BMW.INSURER table")]
        [ApiParameterDoc("id", "INSURER IEN")]
        public Insurer Get(string id) {
            // Convert.ToInt64 throws on a non-numeric or out-of-range id; a null id converts to 0.
            return repository.GetById<Insurer>(Convert.ToInt64(id));
        }

        /// <summary>
        /// Searches all insurers.
        /// </summary>
        /// <param name="search">The search string.</param>
        /// <returns>An IQueryable of insurers that match the search term.</returns>
        [ApiParameterDoc("search", "Two of more character string")]
        [Queryable]
        [HttpGet]
        [ApiDoc("Gets an IQueryable of insurers from the BMW.INSURER table")]
        public IQueryable<Insurer> Search(string search) {
            // The literal term "~all" skips filtering and returns every insurer; any other value,
            // including an empty string, goes through the name/code match below.
            if (search == "~all")
                return repository.Query<Insurer>();

            // The term is upper-cased before matching, so stored names and mnemonics must be upper
            // case to match. A null search throws when ToUpper is called.
            return repository.Query<Insurer>().Where(a => a.Name.Contains(search.ToUpper()) || a.Mnemonic.Contains(search.ToUpper()));
        }
        #endregion

    }
}
