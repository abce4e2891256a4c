/*
 * Declares a single query that returns ClientModel rows for a date and an institution.
 */
using System;
using System.Collections.Generic;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Services
{
    public interface IAdsService
    {
        List<ClientModel> GetAdsStats(DateTime id, long institutionId);
    }
}
