/*
 * Returns the sexual orientation list as a List, leaving out the UNK, ASKU and OTH codes. This is
 * the same exclusion the gender identity list uses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class SexualOrientationController : ApiController
    {
        private readonly IQueryRepository repository;

        public SexualOrientationController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [ApiDoc("Gets an Patient Sexual Orientation by id from the AgPatientSexualOrientationsView view")]
        [ApiParameterDoc("id", "Patient_Sexual_Orientation_Id RowId")]
        public List<Models.SexualOrientation> Get()
        {
            // The exclusions are applied before ToList materializes the list.
            return repository.Query<Models.SexualOrientation>().Where(x => x.Code != "UNK" && x.Code != "ASKU" && x.Code != "OTH").ToList();
        }
    }
}
