/*
 * Supplies a single totals data source. It parses the facility id, initializes the container's
 * request context with server and facility, then returns the totals service's GetAdsStats rows for
 * the given date directly, without filling this instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;
using Ninject;

namespace Brinotec.Modules.Adt.Reports
{
    /// <summary>
    /// Contains all the different models to bind to
    /// </summary>
    [DataObject]
    public class ReportAdsTotalsModels : List<ReportAdsTotalsModel>
    {
        public List<ReportAdsTotalsModel> GetClientAdsTotalModels(DateTime id, string serverId, string facilityId)
        {
            // The parse comes first, so an invalid facility id throws before the context is
            // touched.
            long longFacilityId = long.Parse(facilityId);
            var requestContext = ReportsContainerProvider.Instance.Container.Get<RequestContext>();
            requestContext.Initialize(serverId, facilityId);
            return ReportsContainerProvider.Instance.Container.Get<IAdsTotalService>().GetAdsStats(id, longFacilityId);
        }
    }
}
