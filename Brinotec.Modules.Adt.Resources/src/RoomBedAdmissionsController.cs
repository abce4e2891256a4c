/*
 * Lists the inpatient admissions assigned to one room-bed; the id arrives as text and is compared
 * as a number.
 */
using System;
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class RoomBedAdmissionsController : ApiController
    {
        private readonly IQueryRepository repository;

        public RoomBedAdmissionsController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [Queryable]
        public IQueryable<InpatientAdmission> Get(string id)
        {
            // A blank id throws ArgumentException before any query is built.
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException();
            }

            // The id must be numeric text; e.g. "42" matches admissions whose RoomBed is 42.
            return repository.Query<InpatientAdmission>().Where(x => x.RoomBed == long.Parse(id));
        }
    }
}
