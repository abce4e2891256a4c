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
    public class ClientModels : List<ClientModel>
    {
        /// <summary>
        /// Parses the facility id, sets the request's context to the server and facility, then
        /// resolves the ADS service and returns its rows for the given date.
        /// </summary>
        public List<ClientModel> GetClientModels(DateTime id, string serverId, string facilityId)
        {
            long longFacilityId = long.Parse(facilityId);
            var requestContext = ReportsContainerProvider.Instance.Container.Get<RequestContext>();
            requestContext.Initialize(serverId, facilityId);
            return ReportsContainerProvider.Instance.Container.Get<IAdsService>().GetAdsStats(id, longFacilityId);
        }
    }
}
