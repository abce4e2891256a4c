/*
 * Lists beds that can take a patient: in-service beds minus those held by an admitted patient,
 * either across all wards when the id is 0 or within one ward location.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class AvailableBedsController : ApiController
    {
        private readonly IQueryRepository repository;
        private readonly RequestContext context;

        public AvailableBedsController(IQueryRepository repository, RequestContext context)
        {
            this.repository = repository;
            this.context = context;
        }

        public IEnumerable<RoomBed> Get(long id)
        {

            //Anytime the divison was not selected(0) retrieve all the beds that were available in the entire facility
            if (id == 0)
            {
                // A bed is a candidate only if it has at least one ward that is in service.
                var beds = repository.Query<RoomBed>().Where(x => !x.CurrentlyOutOfService && x.Wards.Count(y => !y.CurrentlyOutOfService) > 0).ToList();
                // All admitted patients are loaded into memory, and their beds are compared with
                // the candidate beds through Contains.
                var occupiedBeds = repository.Query<AdmittedPatient>().ToList().Select(x => x.RoomBed);

                return beds.Where(x => !occupiedBeds.Contains(x));
            }

            var availableBeds = repository.GetById<WardLocation>(id).Beds.Where(x => !x.CurrentlyOutOfService);
            // Only patients whose bed belongs to this ward are loaded, so a bed occupied elsewhere
            // does not hide one of this ward's beds.
            var occupiedBedsInWard = repository.Query<AdmittedPatient>().Where(x => x.RoomBed.Wards.Count(y => y.ID == id) > 0).ToList().Select(x => x.RoomBed);

            return availableBeds.Where(x => !occupiedBedsInWard.Contains(x));
        }
    }
}
