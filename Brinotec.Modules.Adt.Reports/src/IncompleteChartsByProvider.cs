/*
 * A list report of incomplete-chart deficiencies for one facility. Its only argument is
 * rpFacilityId, which is bound to GetIncompleteCharts. The rows come back sorted by provider and
 * discharge date, and the report groups them on the Provider column.
 */
using System.Collections.Generic;
using System.Data;
using Brinotec.Common.Reports;
using Telerik.Reporting;

namespace Brinotec.Modules.Adt.Reports
{
    /// <summary>
    /// The unresolved deficiencies of the facility's incomplete charts, provider by provider.
    /// </summary>
    public class IncompleteChartsByProvider : ListReport
    {
        public IncompleteChartsByProvider()
            : base(typeof(UserFunctions), "Incomplete Charts by Provider Report", typeof(IncompleteChartsByProvider), "GetIncompleteCharts", "Provider", "PatientName", "Hrcn", "DischargeDate", "Deficiency", "DateDelinquent")
        {
            Bind("facilityId", typeof(string), "= Parameters.rpFacilityId.Value");
            var providerGroup = new Group { Name = "providerGroup" };
            // Groups on the Provider alias, which the query also sorts by first.
            providerGroup.Groupings.Add(new Grouping("= Fields.Provider"));
            Groups.Add(providerGroup);
        }

        /// <summary>
        /// The charts (BDG_INCOMPLETE_CHART_VIEW) of the facility that are not deleted, with each provider deficiency
        /// that is neither resolved nor deleted.
        /// </summary>
        public static IDataAdapter GetIncompleteCharts(string facilityId)
        {
            // nvl falls back to the NEW_PERSON name when PROVIDER_NAME is null. Deficiency rows
            // are tied to their chart by the view's ROWID. The filters drop deleted charts and any
            // deficiency that is resolved or deleted. "order by 1" is the Provider column, then
            // the discharge date.
            return Select(ReportsContainerProvider.Instance.GetUnitOfWork(), "select nvl(PR.PROVIDER_NAME, (select NAME from BMW.NEW_PERSON where IEN = PR.PROVIDER)) as Provider, P.NAME as PatientName, IC.HRCN as Hrcn, " +
                          "IC.DISCHARGE_DATE as DischargeDate, (select NAME from BMW.CHART_DEFICIENCY where IEN = PR.CHART_DEFICIENCY) as Deficiency, PR.DATE_DELINQUENT as DateDelinquent " +
                          "from BMW_BSF_VW.BDG_INCOMPLETE_CHART_VIEW IC join BMW.PROVIDER_9009016_1C9009016_11 PR on PR.INCOMPLETE_CHART = IC.ROWID join BMW.Va_Patient P on P.IEN = IC.PATIENT " +
                          "where IC.LOCATION = ? and IC.DELETE_DATE is null and PR.DATE_RESOLVED is null and PR.DATE_DELETED is null order by 1, IC.DISCHARGE_DATE",
                          new List<object> { facilityId });
        }
    }
}
