/*
 * Supplies eight report data sources that all follow one pattern. Each parses the facility id
 * string into a long, resolves the request context from the reports container and initializes it
 * with the server and facility ids. It then resolves the ADS data service and returns its
 * GetAdsStats rows for the given date. The classes differ only in the integer third argument, 1
 * through 8, that they pass to GetAdsStats. Each method returns the service's list; the instance
 * itself, though it derives from List<AdsData>, is never filled.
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
    public class AdsDataInpAdmModel : List<AdsData>
    {
        public List<AdsData> GetClientAdsInpAdmModels(DateTime id, string serverId, string facilityId)
        {
            // long.Parse throws on a null, non-numeric or out-of-range facility id, before the
            // context is set.
            long longFacilityId = long.Parse(facilityId);
            // The context is fetched from the shared container on every call and initialized
            // before the service is resolved or queried, so the query always runs after server and
            // facility are set; keep that order.
            var requestContext = ReportsContainerProvider.Instance.Container.Get<RequestContext>();
            // Initialize gets the original facility string while GetAdsStats gets the parsed long,
            // so both carry the same id, e.g. "42" and 42.
            requestContext.Initialize(serverId, facilityId);
            // A third argument of 1 marks this source's rows for GetAdsStats, and the resulting
            // list is handed back as is.
            return ReportsContainerProvider.Instance.Container.Get<IAdsDataService>().GetAdsStats(id, longFacilityId, 1);
        }
    }
    
    /// <summary>
    /// DataObject marks the class for design-time data-binding tools; the parse, initialize and
    /// query sequence repeats with a third argument of 2.
    /// </summary>
    [DataObject]
    public class AdsDataInpDischModel : List<AdsData>
    {
        public List<AdsData> GetClientAdsInpDischModels(DateTime id, string serverId, string facilityId)
        {
            long longFacilityId = long.Parse(facilityId);
            var requestContext = ReportsContainerProvider.Instance.Container.Get<RequestContext>();
            requestContext.Initialize(serverId, facilityId);
            return ReportsContainerProvider.Instance.Container.Get<IAdsDataService>().GetAdsStats(id, longFacilityId, 2);
        }
    }

    [DataObject]
    public class AdsDataObsAdmModel : List<AdsData>
    {
        public List<AdsData> GetClientAdsObsAdmModels(DateTime id, string serverId, string facilityId)
        {
            long longFacilityId = long.Parse(facilityId);
            var requestContext = ReportsContainerProvider.Instance.Container.Get<RequestContext>();
            requestContext.Initialize(serverId, facilityId);
            // Same sequence as above; only the third argument, here 3, differs.
            return ReportsContainerProvider.Instance.Container.Get<IAdsDataService>().GetAdsStats(id, longFacilityId, 3);
        }
    }

    [DataObject]
    public class AdsDataObsDischModel : List<AdsData>
    {
        public List<AdsData> GetClientAdsObsDischModels(DateTime id, string serverId, string facilityId)
        {
            long longFacilityId = long.Parse(facilityId);
            var requestContext = ReportsContainerProvider.Instance.Container.Get<RequestContext>();
            requestContext.Initialize(serverId, facilityId);
            // Same sequence; the third argument is 4.
            return ReportsContainerProvider.Instance.Container.Get<IAdsDataService>().GetAdsStats(id, longFacilityId, 4);
        }
    }

    [DataObject]
    public class AdsDataNBAdmModel : List<AdsData>
    {
        public List<AdsData> GetClientAdsNBAdmModels(DateTime id, string serverId, string facilityId)
        {
            long longFacilityId = long.Parse(facilityId);
            var requestContext = ReportsContainerProvider.Instance.Container.Get<RequestContext>();
            requestContext.Initialize(serverId, facilityId);
            // Same sequence; the third argument is 5.
            return ReportsContainerProvider.Instance.Container.Get<IAdsDataService>().GetAdsStats(id, longFacilityId, 5);
        }
    }

    [DataObject]
    public class AdsDataNBDischModel : List<AdsData>
    {
        public List<AdsData> GetClientAdsNBDischModels(DateTime id, string serverId, string facilityId)
        {
            long longFacilityId = long.Parse(facilityId);
            var requestContext = ReportsContainerProvider.Instance.Container.Get<RequestContext>();
            requestContext.Initialize(serverId, facilityId);
            // Same sequence; the third argument is 6.
            return ReportsContainerProvider.Instance.Container.Get<IAdsDataService>().GetAdsStats(id, longFacilityId, 6);
        }
    }

    [DataObject]
    public class AdsDataWardTransfersModel : List<AdsData>
    {
        public List<AdsData> GetClientAdsWardTransfersModels(DateTime id, string serverId, string facilityId)
        {
            long longFacilityId = long.Parse(facilityId);
            var requestContext = ReportsContainerProvider.Instance.Container.Get<RequestContext>();
            requestContext.Initialize(serverId, facilityId);
            // Same sequence; the third argument is 7.
            return ReportsContainerProvider.Instance.Container.Get<IAdsDataService>().GetAdsStats(id, longFacilityId, 7);
        }
    }

    [DataObject]
    public class AdsDataServiceTransfersModel : List<AdsData>
    {
        public List<AdsData> GetClientAdsServiceTransfersModels(DateTime id, string serverId, string facilityId)
        {
            long longFacilityId = long.Parse(facilityId);
            var requestContext = ReportsContainerProvider.Instance.Container.Get<RequestContext>();
            requestContext.Initialize(serverId, facilityId);
            // Last of the eight sources; it passes 8, the highest value used in this file.
            return ReportsContainerProvider.Instance.Container.Get<IAdsDataService>().GetAdsStats(id, longFacilityId, 8);
        }
    }
}
