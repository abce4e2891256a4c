/*
 * Returns the reports available to the current caller's roles as a queryable so OData options can
 * filter them.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Http.OData.Query;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;

namespace Brinotec.Common.Resources
{
    public class ReportsController : ApiController
    {
        private readonly IReportRoutingService reportRoutingService;
        private readonly RequestContext context;

        public ReportsController(IReportRoutingService reportRoutingService, RequestContext context)
        {
            this.reportRoutingService = reportRoutingService;
            this.context = context;
        }

        [Queryable, ApiDoc("Gets an IQueryable of report items")]
        public IQueryable<ReportItem> Get()
        {
            // The routing service filters by the request's roles. AsQueryable wraps that result,
            // so any query options then run over the returned items.
            return reportRoutingService.GetReports(context.Roles).AsQueryable();
        }
    }
}
