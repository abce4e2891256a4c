/*
 * Serves employer group insurance records by numeric ID or by a text search over group name and
 * number. The search text arrives encoded and is decoded before the ~all check or any comparison.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Resources
{
    public class EmployerGroupInsuranceController : ApiController
    {
        #region Injectable
            private readonly IQueryRepository repository;

            public EmployerGroupInsuranceController(IQueryRepository repository)
            {
                this.repository = repository;
            }
        #endregion

        [ApiDoc("Gets an employer group insurance by id from the BMW.EMPLOYER_GROUP_INSURANCE table")]
        [ApiParameterDoc("id", "EMPLOYER_GROUP_INSURANCE IEN")]
        public EmployerGroupInsurance Get(string id)
        {
            // Non-numeric text makes Convert.ToInt64 throw before GetById is called.
            return repository.GetById<EmployerGroupInsurance>(System.Convert.ToInt64(id));
        }
        
        [Queryable]
        [HttpGet]
        [ApiDoc("Gets an IQueryable of employer group insurance from the BMW.EMPLOYER_GROUP_INSURANCE table")]
        [ApiParameterDoc("search", "Two of more character string")]
        public IQueryable<EmployerGroupInsurance> Search(string search)
        {
            //  Since search string might contain special characters that
            //  can't be put into a url, everything is encoded with URL_SAFE_ENCODING plus '$'
            search = Brinotec.Infrastructure.Util.DataEncoder.DecodeParameter(search);
            
            // The check runs on the decoded text, so the marker is recognised in its decoded form.
            if (search != "~all")
            {
                // The text is trimmed and upper-cased, then matched as a substring of either
                // field. For example, " acme " becomes "ACME" and matches a group named "NEW ACME
                // CO" or a group number containing ACME.
                return repository.Query<EmployerGroupInsurance>()
                .Where(a => a.GroupName.Contains(search.Trim().ToUpper()) || a.GroupNumber.Contains(search.Trim().ToUpper()));
            }
            return repository.Query<EmployerGroupInsurance>();
        }
    }
}
