/*
 * Serves eligibility modifiers, either one by numeric id through GetById or as a name search. The
 * search returns an IQueryable that the [Queryable] attribute lets Web API refine with the
 * caller's OData options.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Util;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class EligibilityModifierController : ApiController
    {
        private readonly IQueryRepository repository;

        public EligibilityModifierController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [ApiDoc("Gets an eligibility modifier by id from the BMW.ELIGIBILITY_MODIFIERS table")]
        [ApiParameterDoc("id", "ELIGIBILITY_MODIFIERS IEN")]
        public Models.EligibilityModifiers Get(long id)
        {
            return repository.GetById<Models.EligibilityModifiers>(id);
        }

        [Queryable]
        [HttpGet]
        [ApiDoc("Gets an IQueryable of eligibility modifiers by name from the BMW.ELIGIBILITY_MODIFIERS table")]
        [ApiParameterDoc("search", "Two of more character string")]

        public IQueryable<Models.EligibilityModifiers> Search(string search)
        {
            // Decoding runs before the "~all" check, so the check and the name match both see the
            // decoded text.
            search = DataEncoder.DecodeParameter(search);
            // Other text matches anywhere in the name after trimming and upper-casing, e.g. " med"
            // matches names containing "MED".
            return (search != "~all") ? repository.Query<Models.EligibilityModifiers>().Where(x => x.Name.Contains(search.Trim().ToUpper())) : repository.Query<Models.EligibilityModifiers>();
        }
    }
}
