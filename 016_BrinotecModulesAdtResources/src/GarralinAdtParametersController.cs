using System;
using System.Web.Http;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class GarralinAdtParametersController : ApiController
    {
        private readonly IGarralinAdtParametersService service;

        public GarralinAdtParametersController(IGarralinAdtParametersService service)
        {
            this.service = service;
        }

        public GarralinAdtParameters Get(string id)
        {
            // A blank id is rejected before parsing.
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException();
            }

            long idLong;
            // A non-numeric id throws ArgumentException instead of a format error.
            if (!long.TryParse(id, out idLong))
            {
                throw new ArgumentException();
            }

            // When the division has no parameters of its own, the defaults are returned, so the
            // result is not null unless the defaults are null.
            return service.ParametersForDivision(idLong) ?? service.DefaultParameters();
        }
    }
}
