/*
 * Finds the open admissions whose current ward is the given ward. It loads every admission without
 * a discharge checkout, works out each one's current ward from its movements, and keeps the
 * matches. It returns them as an in-memory queryable so the Queryable attribute can still apply
 * OData options.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class WardAdmissionsController : ApiController
    {
        private readonly IQueryRepository repository;

        public WardAdmissionsController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        [Queryable]
        public IQueryable<InpatientAdmission> Get(long id)
        {
            // ToList runs the query here, so the later steps and the Queryable options all work on
            // objects already loaded into memory.
            var withoutCheckout = repository.Query<InpatientAdmission>()
                .Where(x => x.DischargeCheckOutMovement == null)
                .ToList();

            var finalList = new List<InpatientAdmission>();

            foreach (var admission in withoutCheckout)
            {
                // The movement with the highest ID that names a ward counts as the current one;
                // movements without a ward are skipped.
                var lastMovementRecord = admission.InpatientMovements
                    .OrderByDescending(x => x.ID).FirstOrDefault(x => x.WardLocation != null);

                // With no such movement, the admission's own WardLocation decides; an admission
                // that has neither is left out.
                if (lastMovementRecord == null)
                {
                    if(admission.WardLocation != null && admission.WardLocation.ID == id)
                        finalList.Add(admission);

                    continue;
                }
                if (lastMovementRecord.WardLocation.ID == id)
                    finalList.Add(admission);
            }

            return finalList.AsQueryable();

        }
    }
}
