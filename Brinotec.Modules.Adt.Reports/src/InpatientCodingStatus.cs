using System;
using System.Collections.Generic;
using Brinotec.Common.Reports;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;
using Ninject;
using Telerik.Reporting;

namespace Brinotec.Modules.Adt.Reports
{
    /// <summary>
    /// The coding status of the facility's inpatient charts, month by month from the start date through the end date:
    /// discharged, coded, not coded, exported and in error (IIncompleteChartService).
    /// </summary>
    public class InpatientCodingStatus : ListReport
    {
        public InpatientCodingStatus()
            : base(typeof(UserFunctions), "Inpatient Coding Status Report", typeof(InpatientCodingStatus), "GetCodingStatus", "ID", "Discharged", "Coded", "NotCoded", "Exported", "Errors")
        {
            AddParameter("rpServerId", ReportParameterType.String, null);
            AddParameter("rpStartDate", ReportParameterType.DateTime, "= Now()", true);
            AddParameter("rpEndDate", ReportParameterType.DateTime, "= Now()", true);
            Bind("serverId", typeof(string), "= Parameters.rpServerId.Value");
            Bind("facilityId", typeof(string), "= Parameters.rpFacilityId.Value");
            Bind("fromDate", typeof(DateTime), "= Parameters.rpStartDate.Value");
            Bind("toDate", typeof(DateTime), "= Parameters.rpEndDate.Value");
        }

        /// <summary>
        /// Gives the request's context the server and facility first, as the other data sources of these reports do.
        /// </summary>
        public static List<IncompleteChartStatus> GetCodingStatus(string serverId, string facilityId, DateTime fromDate, DateTime toDate)
        {
            ReportsContainerProvider.Instance.Container.Get<RequestContext>().Initialize(serverId, facilityId);
            return ReportsContainerProvider.Instance.Container.Get<IIncompleteChartService>().IncompleteChartsStatisticsCounts(fromDate, toDate, facilityId);
        }
    }
}
