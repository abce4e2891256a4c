/*
 * Lists one patient's hospitalizations by patient ID and leaves the OData query options to the
 * Queryable attribute.
 */
using System;
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class PatientHospitalizationsController : ApiController
    {
        private readonly IQueryRepository repository;

        public PatientHospitalizationsController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [Queryable]
        public IQueryable<Hospitalization> Get(string id)
        {
            // An empty or whitespace id throws ArgumentNullException naming id before any query is
            // built, even when the value is not null.
            if (String.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException("id");
            }

            return repository.Query<Hospitalization>().Where(x => x.Patient.ID == id);
        }
    }
}
