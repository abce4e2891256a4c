/*
 * Returns the ADT parameters for a division ID given as text, and falls back to the service's
 * defaults when the division has none.
 */
using System;
using System.Linq;
using System.Web.Http;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class GarralinAdtParametersController : ApiController
    {
        private readonly IGarralinAdtParametersService service;
        private readonly IQueryRepository repository;

        public GarralinAdtParametersController(IGarralinAdtParametersService service, IQueryRepository repository)
        {
            this.service = service;
            this.repository = repository;
        }

        public GarralinAdtParameters Get(string id)
        {
            // Null, empty or whitespace IDs raise ArgumentNullException, and text that is not a
            // whole number, such as "12a", raises ArgumentException.
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException();
            }

            long idLong;
            if (!long.TryParse(id, out idLong))
            {
                throw new ArgumentException();
            }

            // When the division has no parameters of its own, the defaults are returned with the
            // institution's division, so the site parameter screen creates that division's first set.
            var parameters = service.ParametersForDivision(idLong);
            if (parameters == null)
            {
                parameters = service.DefaultParameters();
                // The fallback division is the first one whose institution ID equals the parsed
                // ID; when none matches, Division is set to null.
                parameters.Division = repository.Query<MedicalCenterDivision>().FirstOrDefault(x => x.Institution.ID == idLong);
            }

            return parameters;
        }
    }
}
