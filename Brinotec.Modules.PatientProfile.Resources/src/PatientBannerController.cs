/*
 * Serves a patient banner by id and adds an MBI number read through a separate named query on the
 * current session. The repository load runs first because the query needs the loaded patient's ID.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using NHibernate;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class PatientBannerController : ApiController
    {
        readonly IQueryRepository repository;
        private readonly IUnitOfWork unitOfWork;

        public PatientBannerController(IQueryRepository repository, IUnitOfWork unitOfWork)
        {
            this.repository = repository;
            this.unitOfWork = unitOfWork;
        }

        [ApiDoc("Gets a patient banner entity by id from the BMW.AG_PATIENT_SEARCH_VIEW table")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        public PatientBanner Get(string id)
        {
            var patient = repository.GetById<PatientBanner>(id);
            this.PopulateMbiInfo(patient);
            return patient;
        }
        private void PopulateMbiInfo(PatientBanner patient)
        {
            // Starts as an empty string, so the banner carries "" rather than null whenever no
            // usable MBI is found or the lookup throws.
            patient.MbiNumber = "";
            var query = unitOfWork.Session.GetNamedQuery("GetMBI");
            query.SetParameter(0, long.Parse(patient.ID));
            query.SetParameter(1, "0");

            try
            {
                var result = query.UniqueResult().ToString();
                // The results "0" and "-1" are discarded, as is any result shorter than 11
                // characters. A null result throws on ToString, and that exception is swallowed
                // below, which leaves the empty value.
                if (result != "0" && result != "-1" && result.Length >= 11)
                {
                    patient.MbiNumber = result;
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
