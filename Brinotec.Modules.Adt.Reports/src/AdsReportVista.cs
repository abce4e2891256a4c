/*
 * Builds a page header and ten tables, each fed by its model type's method with the same date,
 * server and facility parameters.
 */
using System;
using Brinotec.Common.Reports;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;

namespace Brinotec.Modules.Adt.Reports
{
    /// <summary>
    /// The admission and discharge report of a day at the facility: the totals (ReportAdsTotalsModels), the day's
    /// statistics (ClientModels), then the inpatient, observation and newborn admissions and discharges and the ward
    /// and service transfers (the AdsData models), one table each.
    /// </summary>
    public class AdsReportVista : Report
    {
        public AdsReportVista()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Table i is placed 0.5 × i inches down, so the tenth table starts at 4.5 inches.
        /// </summary>
        private void InitializeComponent()
        {
            var pageHeader = new PageHeaderSection { Name = "pageHeaderSection1", Height = Unit.Inch(0.75) };
            pageHeader.Items.Add(ListReport.NewTextBox("facilityTextBox", "= Brinotec.Modules.Adt.Reports.UserFunctions.FacilityName(Parameters.rpFacilityId.Value)", 0, 0, 7.5));
            pageHeader.Items.Add(ListReport.NewTextBox("reportNameTextBox", "= Parameters.rpReportName.Value", 0, 0.25, 7.5));
            pageHeader.Items.Add(ListReport.NewTextBox("dateTextBox", "= Brinotec.Modules.Adt.Reports.UserFunctions.DateFormat(Parameters.rpDate.Value)", 0, 0.5, 7.5));
            var detail = new DetailSection { Name = "detail", Height = Unit.Inch(5) };
            var sources = new[]
                {
                    Tuple.Create(typeof(ReportAdsTotalsModels), "GetClientAdsTotalModels"), Tuple.Create(typeof(ClientModels), "GetClientModels"),
                    Tuple.Create(typeof(AdsDataInpAdmModel), "GetClientAdsInpAdmModels"), Tuple.Create(typeof(AdsDataInpDischModel), "GetClientAdsInpDischModels"),
                    Tuple.Create(typeof(AdsDataObsAdmModel), "GetClientAdsObsAdmModels"), Tuple.Create(typeof(AdsDataObsDischModel), "GetClientAdsObsDischModels"),
                    Tuple.Create(typeof(AdsDataNBAdmModel), "GetClientAdsNBAdmModels"), Tuple.Create(typeof(AdsDataNBDischModel), "GetClientAdsNBDischModels"),
                    Tuple.Create(typeof(AdsDataWardTransfersModel), "GetClientAdsWardTransfersModels"),
                    Tuple.Create(typeof(AdsDataServiceTransfersModel), "GetClientAdsServiceTransfersModels")
                };
            for (var i = 0; i < sources.Length; i++)
            {
                var dataSource = new ObjectDataSource { Name = sources[i].Item1.Name + "DS", DataSource = sources[i].Item1, DataMember = sources[i].Item2 };
                dataSource.Parameters.Add(new ObjectDataSourceParameter("id", typeof(DateTime), "= Parameters.rpDate.Value"));
                dataSource.Parameters.Add(new ObjectDataSourceParameter("serverId", typeof(string), "= Parameters.rpServerId.Value"));
                dataSource.Parameters.Add(new ObjectDataSourceParameter("facilityId", typeof(string), "= Parameters.rpFacilityId.Value"));
                detail.Items.Add(InpatientServicesByMonth.NewTable("table" + (i + 1), dataSource, 0.5 * i));
            }
            Items.AddRange(new ReportItemBase[] { pageHeader, detail });
            Name = "Admission & Discharge Report";

            ReportParameters.Add(new ReportParameter { Name = "rpFacilityId", Value = "" });
            ReportParameters.Add(new ReportParameter { Name = "rpServerId", Value = "" });
            ReportParameters.Add(new ReportParameter { Name = "rpUserId", Value = "" });
            ReportParameters.Add(new ReportParameter { Name = "rpReportName", Value = "Admission & Discharge Report" });
            ReportParameters.Add(new ReportParameter { Name = "rpDate", Text = "Date", Type = ReportParameterType.DateTime, Value = "= Now()", Visible = true });
        }
    }
}
