/*
 * Defines a list report of prior authorizations for encounters within a chosen date range. The
 * constructor names the columns and the static data method, then adds two required date parameters
 * and binds them to that method's arguments. The method runs one parameterized query ordered by
 * encounter date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Brinotec.Common.Reports;
using Telerik.Reporting;

namespace Brinotec.Modules.PatientInsurance.Reports
{
    /// <summary>
    /// The prior authorizations of the encounters from the start date through the end date, by encounter date.
    /// </summary>
    public class PriorAuthorizationReport : ListReport
    {
        /// <summary>
        /// The column names here must match the aliases the query returns, and the method name must
        /// stay in step with GetPriorAuthorizations.
        /// </summary>
        public PriorAuthorizationReport()
            : base(typeof(UtilityFunctions), "Prior Authorizations Report", typeof(PriorAuthorizationReport), "GetPriorAuthorizations", "PatientName", "EncounterDate",
                   "AuthorizationType", "Insurer", "AuthorizationDate", "AuthorizationNumber", "AuthorizedDays", "AuthorizedVisits", "AuthorizationStatus")
        {
            // Both dates default to now, so a report run with the defaults covers just the current
            // day.
            AddParameter("rpStartDate", ReportParameterType.DateTime, "= Now()", true).Text = "Start Date";
            AddParameter("rpEndDate", ReportParameterType.DateTime, "= Now()", true).Text = "End Date";
            Bind("fromDate", typeof(DateTime), "= Parameters.rpStartDate.Value");
            Bind("toDate", typeof(DateTime), "= Parameters.rpEndDate.Value");
        }

        public static IDataAdapter GetPriorAuthorizations(DateTime fromDate, DateTime toDate)
        {
            // The two ? placeholders are positional, filled by fromDate then toDate, each cut to
            // midnight; for example, 14:30 on the start day becomes 00:00 of that day. Patient and
            // insurer names come from correlated lookups by IEN.
            return Select(ReportsContainerProvider.Instance.GetUnitOfWork(),
                          "select (select Name from BMW.Va_Patient where IEN = pa.PATIENT) as PatientName, pa.ENCOUNTER_DATE as EncounterDate, " +
                          "pa.AUTHORIZATION_TYPE as AuthorizationType, (select Name from BMW.Insurer where IEN = pa.INSURANCE_COMPANY) as Insurer, " +
                          "pa.AUTHORIZATION_DATE as AuthorizationDate, pa.AUTHORIZATION_NUMBER as AuthorizationNumber, pa.AUTHORIZED_DAYS as AuthorizedDays, " +
                          "pa.AUTHORIZED_VISITS as AuthorizedVisits, pa.AUTHORIZATION_STATUS as AuthorizationStatus " +
                          "from BMW_BSF_VW.AG_PRIOR_AUTHORIZATIONS_VIEW pa where pa.ENCOUNTER_DATE between ? and ? order by pa.ENCOUNTER_DATE",
                          new List<object> { fromDate.Date, toDate.Date });
        }
    }
}
