/*
 * Returns the bed count for one bed type code, taken from the matching authorization with the
 * latest date, or zero when none match.
 */
using Microsoft.Practices.Prism.Modularity;
using System.Linq;
using Brinotec.Modules.Adt.Shared.Models;
using System.Collections.Generic;
namespace Brinotec.Modules.Adt {
    public partial class AdtModule : IModule {
        private static int CalculateNumberOfBeds(IEnumerable<AuthorizationDate> authDates, string bedTypeCode) {
            var query = authDates.Where(x => x.BedType.Code == bedTypeCode).ToList();
            if (query.Count == 0) {
                return 0;
            }
            if (query.Count == 1) {
                return query[0].NumberOfBeds;
            }
            // With several matches, the latest date wins; if two entries share that date, the
            // first in input order supplies the count.
            var bedTypeMaxDate = query.Max(x => x.DateOfAuthorization);
            return query.FirstOrDefault(x => x.DateOfAuthorization == bedTypeMaxDate).NumberOfBeds;
        }
    }
}
