using System;
using Brinotec.Common.Reports;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;

namespace Brinotec.Modules.Adt.Reports
{
    public partial class InpatientServicesByMonth
    {
        /// <summary>
        /// The plain layout: the facility, the report name and the month at the top of the page, then one table per
        /// part of the report (Part I adult to mental health, Part I newborn to day surgery, the peak and minimum
        /// census, Part III beds and occupancy, Part IV comments), each filled by its data method for the facility
        /// and the month chosen in rpMonth.
        /// </summary>
        private void InitializeComponent()
        {
            textBox1 = ListReport.NewTextBox("textBox1", "= Brinotec.Modules.Adt.Reports.UserFunctions.FacilityName(Parameters.rpFacilityId.Value)", 0, 0, 7.5);
            textBox2 = ListReport.NewTextBox("textBox2", "= Parameters.rpReportName.Value", 0, 0.25, 7.5);
            textBox3 = ListReport.NewTextBox("textBox3", "= Brinotec.Modules.Adt.Reports.UserFunctions.DateCheck(Parameters.rpMonth.Value)", 0, 0.5, 7.5);
            pageHeaderSection1 = new PageHeaderSection { Name = "pageHeaderSection1", Height = Unit.Inch(0.75) };
            pageHeaderSection1.Items.AddRange(new ReportItemBase[] { textBox1, textBox2, textBox3 });

            getPart1ACensusDS = NewDataSource("getPart1ACensusDS", "GetPartIAdultToMHCensus");
            getPart1BCensusDS = NewDataSource("getPart1BCensusDS", "GetPartINewBornToDaySurgeryCensus");
            getPeakAndMinExNewBornDS = NewDataSource("getPeakAndMinExNewBornDS", "GetPeakAndMinExcludingNewborn");
            getPartIIIBedsAndOccupancySPDS = NewDataSource("getPartIIIBedsAndOccupancySPDS", "GetPartIIIBedsAndOccupancy");
            tblPartI = NewTable("tblPartI", getPart1ACensusDS, 0);
            table1 = NewTable("table1", getPart1BCensusDS, 0.5);
            table2 = NewTable("table2", getPeakAndMinExNewBornDS, 1);
            table3 = NewTable("table3", getPartIIIBedsAndOccupancySPDS, 1.5);
            detail = new DetailSection { Name = "detail", Height = Unit.Inch(2.5) };
            detail.Items.AddRange(new ReportItemBase[] { tblPartI, table1, table2, table3, NewTable("tblPartIV", NewDataSource("getPartIVCommentsDS", "GetPartIVComments"), 2) });
            pageFooterSection1 = new PageFooterSection { Name = "pageFooterSection1", Height = Unit.Inch(0.25) };
            Items.AddRange(new ReportItemBase[] { pageHeaderSection1, detail, pageFooterSection1 });
            Name = "InpatientServicesByMonth";

            monthYearDS = new ObjectDataSource { Name = "monthYearDS", DataSource = typeof(ClientDateModels), DataMember = "GetDateClientModels" };
            monthYearDS.Parameters.Add(new ObjectDataSourceParameter("serverId", typeof(string), "= Parameters.rpServerId.Value"));
            monthYearDS.Parameters.Add(new ObjectDataSourceParameter("facilityId", typeof(string), "= Parameters.rpFacilityId.Value"));
            var month = new ReportParameter { Name = "rpMonth", Text = "Month", Type = ReportParameterType.DateTime, Value = "= Now()", Visible = true };
            month.AvailableValues.DataSource = monthYearDS;
            month.AvailableValues.DisplayMember = "= Fields.MonthYear";
            month.AvailableValues.ValueMember = "= Fields.Value";
            ReportParameters.Add(new ReportParameter { Name = "rpFacilityId", Value = "" });
            ReportParameters.Add(new ReportParameter { Name = "rpServerId", Value = "" });
            ReportParameters.Add(new ReportParameter { Name = "rpUserId", Value = "" });
            ReportParameters.Add(new ReportParameter { Name = "rpReportName", Value = "Monthly Report of Inpatient Services" });
            ReportParameters.Add(month);
        }

        private static ObjectDataSource NewDataSource(string name, string dataMember)
        {
            var dataSource = new ObjectDataSource { Name = name, DataSource = typeof(InpatientServicesByMonth), DataMember = dataMember };
            dataSource.Parameters.Add(new ObjectDataSourceParameter("facilityId", typeof(string), "= Parameters.rpFacilityId.Value"));
            dataSource.Parameters.Add(new ObjectDataSourceParameter("fromDate", typeof(DateTime), "= Parameters.rpMonth.Value"));
            return dataSource;
        }

        internal static Table NewTable(string name, ObjectDataSource dataSource, double top)
        {
            return new Table
            {
                Name = name,
                DataSource = dataSource,
                Location = new PointU(Unit.Inch(0), Unit.Inch(top)),
                Size = new SizeU(Unit.Inch(7.5), Unit.Inch(0.5))
            };
        }
    }
}
