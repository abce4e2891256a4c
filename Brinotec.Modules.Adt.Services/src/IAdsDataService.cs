/*
 * Declares a single query that returns AdsData rows for a date, an institution and an integer
 * type.
 */
using System;
using System.Collections.Generic;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Services
{
    public interface IAdsDataService
    {
        List<AdsData> GetAdsStats(DateTime id, long institutionId , int type);
    }
}
