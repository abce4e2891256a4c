/*
 * Returns incomplete chart statistics for the caller's facility over a rolling six-month window;
 * the counting itself is done by the incomplete chart service.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class IncompleteChartStatusController : ApiController
    {
        private readonly IQueryRepository repository;
        private readonly RequestContext context;
        private readonly IIncompleteChartService incompleteChartService;

        public IncompleteChartStatusController(IQueryRepository repository, RequestContext context, IIncompleteChartService incompleteChartService)
        {
            this.repository = repository;
            this.context = context;
            this.incompleteChartService = incompleteChartService;
        }

        public List<IncompleteChartStatus> Get()
        {
            // Both bounds are midnight dates. AddMonths moves to the last day of the month when
            // the same day number does not exist there.
            var dateFrom = DateTime.Today.AddMonths(-6);
            var dateTo = DateTime.Today;
            // The facility is passed on in its string form, not parsed to a number.
            var institutionId = context.Facility;

            return incompleteChartService.IncompleteChartsStatisticsCounts(dateFrom, dateTo, institutionId);
        }
    }
}
