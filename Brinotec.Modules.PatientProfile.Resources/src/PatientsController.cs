/*
 * Runs the patient search named query for one search term and returns the rows as a queryable. The
 * term is decoded and then database-encoded, paging comes from OData $skip and $top, and the
 * optional in-patient flag becomes a 0/1/2 code. All of these values, along with the request's
 * facility, go to the search parser that fills the query's parameters.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Http.OData.Query;
using NHibernate;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Util;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class PatientsController : ApiController
    {
        readonly RequestContext requestContext;
        private readonly IUnitOfWork unitOfWork;

        public PatientsController(RequestContext context, IUnitOfWork unitOfWork)
        {
            requestContext = context;
            this.unitOfWork = unitOfWork;
        }

        [HttpGet]
        [ApiDoc("Gets an IQueryable of patients from the BMW.BMW_AG_SP_SearchPatientQ SP")]
        [ApiParameterDoc("search", "Two of more character string")]
        [Route("Patients/Search/{search}/{inPatientFilter?}")]
        public IQueryable<PatientSearch> Search(ODataQueryOptions options, string search, bool? inPatientFilter = null)
        {
            // Decode search term coming from the UI to elminate special encodings
            search = DataEncoder.DecodeParameter(search);

            // Encode search term to make it compatible with relational db data types
            search = DataEncoder.DatebaseEncodeSearch(search);

            // These defaults give the first ten rows when the request has no $skip or $top.
            long skip = 0;
            long take = 10;

            if (options.Skip != null)
            {
                skip = options.Skip.Value;
            }

            if (options.Top != null)
            {
                take = options.Top.Value;
            }

            // "~all" becomes empty text, which leaves every search slot null.
            if (search == "~all")
            {
                search = string.Empty;
            }

            int inPatient = 0; // 0 = all 1 = in patients 2 = out patients

            if (inPatientFilter.HasValue && inPatientFilter == true)
            {
                inPatient = 1;
            }

            if (inPatientFilter.HasValue && inPatientFilter == false)
            {
                inPatient = 2;
            }

            var query = unitOfWork.Session.GetNamedQuery("SearchPatient")
                .BySearchText(search, inPatient, skip, take, requestContext.Facility);

            // List() runs the query right away. AsQueryable only wraps the loaded rows, so any
            // further query composition works on that in-memory page.
            return query.List().Cast<PatientSearch>().AsQueryable();
        }
    }
}
