using System;
using Brinotec.Common.Reports;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;

namespace Brinotec.Modules.Adt.Reports
{
    public partial class InpatientServicesByMonths
    {
        /// <summary>
        /// The layout of InpatientServicesByMonth, for the whole months from rpStartDate through rpEndDate.
        /// </summary>
        private void InitializeComponent()
        {
            textBox1 = ListReport.NewTextBox("textBox1", "= Brinotec.Modules.Adt.Reports.UserFunctions.FacilityName(Parameters.rpFacilityId.Value)", 0, 0, 7.5);
            textBox2 = ListReport.NewTextBox("textBox2", "= Parameters.rpReportName.Value", 0, 0.25, 7.5);
            textBox3 = ListReport.NewTextBox("textBox3", "= Brinotec.Modules.Adt.Reports.UserFunctions.DateCheck(Parameters.rpStartDate.Value) + ' - ' + " +
                                                         "Brinotec.Modules.Adt.Reports.UserFunctions.DateCheck(Parameters.rpEndDate.Value)", 0, 0.5, 7.5);
            pageHeaderSection1 = new PageHeaderSection { Name = "pageHeaderSection1", Height = Unit.Inch(0.75) };
            pageHeaderSection1.Items.AddRange(new ReportItemBase[] { textBox1, textBox2, textBox3 });

            getPart1ACensusDS = NewDataSource("getPart1ACensusDS", "GetPartIAdultToMHCensus");
            getPart1BCensusDS = NewDataSource("getPart1BCensusDS", "GetPartINewBornToDaySurgeryCensus");
            getPeakAndMinExNewBornDS = NewDataSource("getPeakAndMinExNewBornDS", "GetPeakAndMinExcludingNewborn");
            getPartIIIBedsAndOccupancySPDS = NewDataSource("getPartIIIBedsAndOccupancySPDS", "GetPartIIIBedsAndOccupancy");
            tblPartI = InpatientServicesByMonth.NewTable("tblPartI", getPart1ACensusDS, 0);
            table1 = InpatientServicesByMonth.NewTable("table1", getPart1BCensusDS, 0.5);
            table2 = InpatientServicesByMonth.NewTable("table2", getPeakAndMinExNewBornDS, 1);
            table3 = InpatientServicesByMonth.NewTable("table3", getPartIIIBedsAndOccupancySPDS, 1.5);
            detail = new DetailSection { Name = "detail", Height = Unit.Inch(2.5) };
            detail.Items.AddRange(new ReportItemBase[] { tblPartI, table1, table2, table3,
                                                         InpatientServicesByMonth.NewTable("tblPartIV", NewDataSource("getPartIVCommentsDS", "GetPartIVComments"), 2) });
            pageFooterSection1 = new PageFooterSection { Name = "pageFooterSection1", Height = Unit.Inch(0.25) };
            Items.AddRange(new ReportItemBase[] { pageHeaderSection1, detail, pageFooterSection1 });
            Name = "InpatientServicesByMonths";

            ReportParameters.Add(new ReportParameter { Name = "rpFacilityId", Value = "" });
            ReportParameters.Add(new ReportParameter { Name = "rpUserId", Value = "" });
            ReportParameters.Add(new ReportParameter { Name = "rpReportName", Value = "Range of Dates for Inpatient Services Report" });
            ReportParameters.Add(new ReportParameter { Name = "rpStartDate", Text = "Start Date", Type = ReportParameterType.DateTime, Value = "= Now()", Visible = true });
            ReportParameters.Add(new ReportParameter { Name = "rpEndDate", Text = "End Date", Type = ReportParameterType.DateTime, Value = "= Now()", Visible = true });
        }

        private static ObjectDataSource NewDataSource(string name, string dataMember)
        {
            var dataSource = new ObjectDataSource { Name = name, DataSource = typeof(InpatientServicesByMonths), DataMember = dataMember };
            dataSource.Parameters.Add(new ObjectDataSourceParameter("facilityId", typeof(string), "= Parameters.rpFacilityId.Value"));
            dataSource.Parameters.Add(new ObjectDataSourceParameter("fromDate", typeof(DateTime), "= Parameters.rpStartDate.Value"));
            dataSource.Parameters.Add(new ObjectDataSourceParameter("toDate", typeof(DateTime), "= Parameters.rpEndDate.Value"));
            return dataSource;
        }
    }
}
