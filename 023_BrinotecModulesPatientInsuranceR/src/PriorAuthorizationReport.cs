using System;
using System.Data;
using InterSystems.Data.CacheClient;
using Brinotec.Infrastructure.Core;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;

namespace Brinotec.Modules.PatientInsurance.Reports
{
    /// <summary>
    /// The prior authorizations of the encounters from the start date through the end date, by encounter date.
    /// </summary>
    public class PriorAuthorizationReport : Report
    {
        private static readonly string[] Fields =
            { "PatientName", "EncounterDate", "AuthorizationType", "Insurer", "AuthorizationDate", "AuthorizationNumber", "AuthorizedDays", "AuthorizedVisits", "AuthorizationStatus" };

        public PriorAuthorizationReport()
        {
            InitializeComponent();
        }

        public static IDataAdapter GetPriorAuthorizations(DateTime fromDate, DateTime toDate)
        {
            using (ReportUnitOfWork unitOfWork = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                var command = new CacheCommand("select (select Name from BMW.Va_Patient where IEN = pa.PATIENT) as PatientName, pa.ENCOUNTER_DATE as EncounterDate, " +
                                               "pa.AUTHORIZATION_TYPE as AuthorizationType, (select Name from BMW.Insurer where IEN = pa.INSURANCE_COMPANY) as Insurer, " +
                                               "pa.AUTHORIZATION_DATE as AuthorizationDate, pa.AUTHORIZATION_NUMBER as AuthorizationNumber, pa.AUTHORIZED_DAYS as AuthorizedDays, " +
                                               "pa.AUTHORIZED_VISITS as AuthorizedVisits, pa.AUTHORIZATION_STATUS as AuthorizationStatus " +
                                               "from BMW_BSF_VW.AG_PRIOR_AUTHORIZATIONS_VIEW pa where pa.ENCOUNTER_DATE between ? and ? order by pa.ENCOUNTER_DATE",
                                               unitOfWork.StartSession());
                command.Parameters.Add(new CacheParameter("fromDate", fromDate.Date));
                command.Parameters.Add(new CacheParameter("toDate", toDate.Date));
                return new CacheDataAdapter(command);
            }
        }

        private void InitializeComponent()
        {
            var pageHeader = new PageHeaderSection { Name = "pageHeaderSection1", Height = Unit.Inch(0.5) };
            pageHeader.Items.Add(NewTextBox("facilityTextBox", "= Brinotec.Modules.PatientInsurance.Reports.UtilityFunctions.FacilityName(Parameters.rpFacilityId.Value)", 0, 0, 7.5));
            pageHeader.Items.Add(NewTextBox("reportNameTextBox", "= Parameters.rpReportName.Value", 0, 0.25, 7.5));
            var detail = new DetailSection { Name = "detail", Height = Unit.Inch(0.2) };
            for (var i = 0; i < Fields.Length; i++)
            {
                detail.Items.Add(NewTextBox(Fields[i] + "TextBox", "= Fields." + Fields[i], i * 7.5 / Fields.Length, 0, 7.5 / Fields.Length));
            }
            Items.AddRange(new ReportItemBase[] { pageHeader, detail });

            var priorAuthorizationsDS = new ObjectDataSource { Name = "PriorAuthorizationsDS", DataSource = typeof(PriorAuthorizationReport), DataMember = "GetPriorAuthorizations" };
            priorAuthorizationsDS.Parameters.Add(new ObjectDataSourceParameter("fromDate", typeof(DateTime), "= Parameters.rpStartDate.Value"));
            priorAuthorizationsDS.Parameters.Add(new ObjectDataSourceParameter("toDate", typeof(DateTime), "= Parameters.rpEndDate.Value"));
            DataSource = priorAuthorizationsDS;
            Name = "Prior Authorizations Report";

            ReportParameters.Add(new ReportParameter { Name = "rpFacilityId", Value = "" });
            ReportParameters.Add(new ReportParameter { Name = "rpUserId", Value = "" });
            ReportParameters.Add(new ReportParameter { Name = "rpReportName", Value = "Prior Authorizations Report" });
            ReportParameters.Add(new ReportParameter { Name = "rpStartDate", Text = "Start Date", Type = ReportParameterType.DateTime, Value = "= Now()", Visible = true });
            ReportParameters.Add(new ReportParameter { Name = "rpEndDate", Text = "End Date", Type = ReportParameterType.DateTime, Value = "= Now()", Visible = true });
        }

        private static TextBox NewTextBox(string name, string value, double left, double top, double width)
        {
            return new TextBox
            {
                Name = name,
                Value = value,
                CanGrow = true,
                Location = new PointU(Unit.Inch(left), Unit.Inch(top)),
                Size = new SizeU(Unit.Inch(width), Unit.Inch(0.2))
            };
        }
    }
}
