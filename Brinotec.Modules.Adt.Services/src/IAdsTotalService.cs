/*
 * Declares a single query that returns ReportAdsTotalsModel rows for a date and an institution.
 */
using System;
using System.Collections.Generic;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Services
{
    public interface IAdsTotalService
    {
        List<ReportAdsTotalsModel> GetAdsStats(DateTime id, long institutionId);
    }
}
