/*
 * Exposes two facility-scoped read endpoints over ward location configurations: a name-prefix
 * search and per-ward bed statistics. Both read the facility from the request context as a number
 * and keep only wards whose division belongs to that institution. Statistics are built in memory
 * from the loaded wards and from every current inpatient admission.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class WardLocationsConfigurationController : ApiController 
    {
        private readonly IQueryRepository repository;
        private readonly RequestContext requestContext;

        public WardLocationsConfigurationController(IQueryRepository repository, RequestContext requestContext) {
            this.repository = repository;
            this.requestContext = requestContext;
        }

        /// <summary>
        /// Returns an unexecuted query, so the Queryable attribute can apply the client's query
        /// options before the repository runs it.
        /// </summary>
        [Queryable]
        [HttpGet]
        public IQueryable<WardLocationConfiguration> Search(string search)
        {
            // Decoding happens first, so the "~all" check and the prefix match see the decoded
            // text.
            search = DataEncoder.DecodeParameter(search);
            // long.Parse throws if the facility is missing or not numeric, so the request fails
            // before any query is built.
            var facility = long.Parse(requestContext.Facility);
            return search == "~all" ?
                   repository.Query<WardLocationConfiguration>().Where(x => x.Division != null && x.Division.Institution.ID == facility)
                           :
                           repository.Query<WardLocationConfiguration>().Where(x => (x.Division != null && x.Division.Institution.ID == facility) && x.Name.StartsWith(search.ToUpper()));
        }

        [HttpGet]
        public IEnumerable<WardStatistics> GetWardStatistics()
        {
            var facility = long.Parse(requestContext.Facility);
            // The first ToList loads the facility's wards, and the inactive-definition filter then
            // runs on those loaded objects.
            var wards = repository.Query<WardLocationConfiguration>().Where(x => x.Division != null && x.Division.Institution.ID == facility).ToList().Where(x => x.WardDefinition.Inactive == false).ToList();
            // Admissions are not filtered by facility, but only beds belonging to the listed wards
            // are counted later.
            var currentAdmissions = repository.Query<CurrentInpatientAdmission>().ToList();
            var occupiedBeds = currentAdmissions.Select(x => x.CurrentRoomBed);

            // Available beds are total minus occupied minus out of service, so a ward with 20
            // beds, 5 occupied and 2 out of service reports 13.
            var wardStats =
                wards.Select(ward => new { ward, totalBedCount = ward.Beds.Count })
                .Select(t => new { t.ward, t.totalBedCount, occupiedBeds = t.ward.Beds.Count(x => occupiedBeds.Contains(x))})
                .Select(t => new { t.ward, t.totalBedCount, t.occupiedBeds, outOfService = t.ward.Beds.Count(x => x.CurrentlyOutOfService) })
                .Select(t => new { t.ward, t.totalBedCount, t.occupiedBeds, t.outOfService, availableBeds = t.totalBedCount - t.occupiedBeds - t.outOfService })
                .Select(t => new WardStatistics { WardName = t.ward.Name, TotalBedCount = t.totalBedCount, OccupiedCount = t.occupiedBeds, OutOfServiceCount = t.outOfService, AvailableBedCount = t.availableBeds });

            // The counts are computed lazily and run when the caller enumerates the sorted result.
            return wardStats.OrderBy(x => x.WardName);


        }
    }
}
