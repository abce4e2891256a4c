/*
 * Returns dashboard statistics for one day: the date from the request and the facility from the
 * per-request context are passed to the ADS service, whose client list is returned.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class AdmissionDischargeDashboardController : ApiController
    {
        private readonly IAdsService adsService;
        private readonly RequestContext context;

        public AdmissionDischargeDashboardController(IAdsService adsService, RequestContext context)
        {
            this.adsService = adsService;
            this.context = context;
        }

        public List<ClientModel> Get(DateTime id)
        {
            // The facility is held as text, and long.Parse throws on a value that is not numeric.
            var facilityId = long.Parse(context.Facility);
            return adsService.GetAdsStats(id, facilityId);
        }
    }
}
