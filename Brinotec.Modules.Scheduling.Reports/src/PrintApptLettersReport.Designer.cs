using System;

namespace Brinotec.Modules.Scheduling.Reports
{
    partial class PrintApptLettersReport
    {
        #region Component Designer generated code
        /// <summary>
        /// Required method for telerik Reporting designer support.
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Telerik.Reporting.InstanceReportSource instanceReportSource1 = new Telerik.Reporting.InstanceReportSource();
            Telerik.Reporting.InstanceReportSource instanceReportSource2 = new Telerik.Reporting.InstanceReportSource();
            Telerik.Reporting.InstanceReportSource instanceReportSource3 = new Telerik.Reporting.InstanceReportSource();
            Telerik.Reporting.InstanceReportSource instanceReportSource4 = new Telerik.Reporting.InstanceReportSource();
            Telerik.Reporting.Drawing.FormattingRule formattingRule1 = new Telerik.Reporting.Drawing.FormattingRule();
            Telerik.Reporting.Drawing.FormattingRule formattingRule2 = new Telerik.Reporting.Drawing.FormattingRule();
            Telerik.Reporting.Drawing.FormattingRule formattingRule3 = new Telerik.Reporting.Drawing.FormattingRule();
            Telerik.Reporting.Drawing.FormattingRule formattingRule4 = new Telerik.Reporting.Drawing.FormattingRule();
            Telerik.Reporting.Drawing.FormattingRule formattingRule5 = new Telerik.Reporting.Drawing.FormattingRule();
            Telerik.Reporting.Drawing.FormattingRule formattingRule6 = new Telerik.Reporting.Drawing.FormattingRule();
            Telerik.Reporting.Group group1 = new Telerik.Reporting.Group();
            Telerik.Reporting.ReportParameter reportParameter1 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter2 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter3 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter4 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter5 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter6 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter7 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter8 = new Telerik.Reporting.ReportParameter();
            this.finalSectonLetter1 = new Brinotec.Modules.Scheduling.Reports.FinalSectonLetter();
            this.patientInfoReport1 = new Brinotec.Modules.Scheduling.Reports.PatientInfoReport();
            this.letterGreetingReport1 = new Brinotec.Modules.Scheduling.Reports.LetterGreetingReport();
            this.letterReport1 = new Brinotec.Modules.Scheduling.Reports.LetterReport();
            this.groupFooterSection = new Telerik.Reporting.GroupFooterSection();
            this.subReport1 = new Telerik.Reporting.SubReport();
            this.groupHeaderSection = new Telerik.Reporting.GroupHeaderSection();
            this.subReport3 = new Telerik.Reporting.SubReport();
            this.subReport4 = new Telerik.Reporting.SubReport();
            this.subReport2 = new Telerik.Reporting.SubReport();
            this.FontSizeDS = new Telerik.Reporting.ObjectDataSource();
            this.pageHeaderSection1 = new Telerik.Reporting.PageHeaderSection();
            this.textBox1 = new Telerik.Reporting.TextBox();
            this.detail = new Telerik.Reporting.DetailSection();
            this.textBox7 = new Telerik.Reporting.TextBox();
            this.textBox2 = new Telerik.Reporting.TextBox();
            this.AppointmentsDS = new Telerik.Reporting.ObjectDataSource();
            this.pageFooterSection1 = new Telerik.Reporting.PageFooterSection();
            ((System.ComponentModel.ISupportInitialize)(this.finalSectonLetter1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.patientInfoReport1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.letterGreetingReport1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.letterReport1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // finalSectonLetter1
            // 
            this.finalSectonLetter1.Name = "FinalSectonLetter";
            // 
            // patientInfoReport1
            // 
            this.patientInfoReport1.Name = "patientInfoReport1";
            // 
            // letterGreetingReport1
            // 
            this.letterGreetingReport1.Name = "LetterGreetingReport";
            // 
            // letterReport1
            // 
            this.letterReport1.Name = "LetterReport";
            // 
            // groupFooterSection
            // 
            this.groupFooterSection.Height = Telerik.Reporting.Drawing.Unit.Inch(0.2D);
            this.groupFooterSection.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.subReport1});
            this.groupFooterSection.KeepTogether = false;
            this.groupFooterSection.Name = "groupFooterSection";
            this.groupFooterSection.PageBreak = Telerik.Reporting.PageBreak.After;
            // 
            // subReport1
            // 
            this.subReport1.KeepTogether = false;
            this.subReport1.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Inch(0D), Telerik.Reporting.Drawing.Unit.Inch(0D));
            this.subReport1.Name = "subReport1";
            instanceReportSource1.Parameters.Add(new Telerik.Reporting.Parameter("rpClinicId", "=Fields.ClinicId"));
            instanceReportSource1.Parameters.Add(new Telerik.Reporting.Parameter("rpLetterType", "= Parameters.rpLetterType.Value"));
            instanceReportSource1.Parameters.Add(new Telerik.Reporting.Parameter("rpIsHeader", "False"));
            instanceReportSource1.Parameters.Add(new Telerik.Reporting.Parameter("rpLetterId", "= Parameters.rpLetterId.Value"));
            instanceReportSource1.Parameters.Add(new Telerik.Reporting.Parameter("rpFontSize", "= Parameters.rpFontSize.Value"));
            instanceReportSource1.ReportDocument = this.finalSectonLetter1;
            this.subReport1.ReportSource = instanceReportSource1;
            this.subReport1.Size = new Telerik.Reporting.Drawing.SizeU(Telerik.Reporting.Drawing.Unit.Inch(6.5D), Telerik.Reporting.Drawing.Unit.Inch(0.2D));
            // 
            // groupHeaderSection
            // 
            this.groupHeaderSection.Height = Telerik.Reporting.Drawing.Unit.Inch(0.5D);
            this.groupHeaderSection.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.subReport3,
            this.subReport4,
            this.subReport2});
            this.groupHeaderSection.Name = "groupHeaderSection";
            // 
            // subReport3
            // 
            this.subReport3.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Inch(0.0080003197863698006D), Telerik.Reporting.Drawing.Unit.Inch(0D));
            this.subReport3.Name = "subReport3";
            instanceReportSource2.Parameters.Add(new Telerik.Reporting.Parameter("rpPatientId", "=Fields.PatientId"));
            instanceReportSource2.Parameters.Add(new Telerik.Reporting.Parameter("rpShowPhone", "False"));
            instanceReportSource2.Parameters.Add(new Telerik.Reporting.Parameter("rpFacilityId", "=Parameters.rpFacilityId.Value"));
            instanceReportSource2.Parameters.Add(new Telerik.Reporting.Parameter("rpShowHrn", "False"));
            instanceReportSource2.Parameters.Add(new Telerik.Reporting.Parameter("rpFontSize", "=Parameters.rpFontSize.Value"));
            instanceReportSource2.ReportDocument = this.patientInfoReport1;
            this.subReport3.ReportSource = instanceReportSource2;
            this.subReport3.Size = new Telerik.Reporting.Drawing.SizeU(Telerik.Reporting.Drawing.Unit.Inch(6.4919300079345703D), Telerik.Reporting.Drawing.Unit.Inch(0.19200000166893005D));
            // 
            // subReport4
            // 
            this.subReport4.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Inch(0.0080003197863698006D), Telerik.Reporting.Drawing.Unit.Inch(0.2D));
            this.subReport4.Name = "subReport4";
            instanceReportSource3.Parameters.Add(new Telerik.Reporting.Parameter("rpClinicId", "=Fields.ClinicId"));
            instanceReportSource3.Parameters.Add(new Telerik.Reporting.Parameter("rpLetterId", "=Parameters.rpLetterId.Value"));
            instanceReportSource3.Parameters.Add(new Telerik.Reporting.Parameter("rpLetterType", "=Parameters.rpLetterType.Value"));
            instanceReportSource3.Parameters.Add(new Telerik.Reporting.Parameter("rpPatientName", "=Fields.PatientName"));
            instanceReportSource3.Parameters.Add(new Telerik.Reporting.Parameter("rpFontSize", "=Parameters.rpFontSize.Value"));
            instanceReportSource3.ReportDocument = this.letterGreetingReport1;
            this.subReport4.ReportSource = instanceReportSource3;
            this.subReport4.Size = new Telerik.Reporting.Drawing.SizeU(Telerik.Reporting.Drawing.Unit.Inch(6.4919300079345703D), Telerik.Reporting.Drawing.Unit.Inch(0.1D));
            // 
            // subReport2
            // 
            this.subReport2.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Inch(0.0080003197863698006D), Telerik.Reporting.Drawing.Unit.Inch(0.40000000596046448D));
            this.subReport2.Name = "subReport2";
            instanceReportSource4.Parameters.Add(new Telerik.Reporting.Parameter("rpClinicId", "=Fields.ClinicId"));
            instanceReportSource4.Parameters.Add(new Telerik.Reporting.Parameter("rpLetterType", "= Parameters.rpLetterType.Value"));
            instanceReportSource4.Parameters.Add(new Telerik.Reporting.Parameter("rpLetterId", "= Parameters.rpLetterId.Value"));
            instanceReportSource4.Parameters.Add(new Telerik.Reporting.Parameter("rpIsHeader", "True"));
            instanceReportSource4.Parameters.Add(new Telerik.Reporting.Parameter("rpFontSize", "= Parameters.rpFontSize.Value"));
            instanceReportSource4.ReportDocument = this.letterReport1;
            this.subReport2.ReportSource = instanceReportSource4;
            this.subReport2.Size = new Telerik.Reporting.Drawing.SizeU(Telerik.Reporting.Drawing.Unit.Inch(6.4919300079345703D), Telerik.Reporting.Drawing.Unit.Inch(0.1D));
            // 
            // FontSizeDS
            // 
            this.FontSizeDS.DataMember = "GetFontSizeList";
            this.FontSizeDS.DataSource = typeof(Brinotec.Modules.Scheduling.Reports.PrintApptLettersReport);
            this.FontSizeDS.Name = "FontSizeDS";
            // 
            // pageHeaderSection1
            // 
            this.pageHeaderSection1.Height = Telerik.Reporting.Drawing.Unit.Inch(0.2D);
            this.pageHeaderSection1.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.textBox1});
            this.pageHeaderSection1.Name = "pageHeaderSection1";
            // 
            // textBox1
            // 
            this.textBox1.Bindings.Add(new Telerik.Reporting.Binding("Style.Visible", "=Count(1) = 0"));
            this.textBox1.Bindings.Add(new Telerik.Reporting.Binding("Visible", "=Count(1) = 0"));
            formattingRule1.Filters.Add(new Telerik.Reporting.Filter("= Parameters.rpFontSize.Value", Telerik.Reporting.FilterOperator.Equal, "1"));
            formattingRule1.Style.Font.Name = "Calibri";
            formattingRule1.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(11D);
            formattingRule2.Filters.Add(new Telerik.Reporting.Filter("= Parameters.rpFontSize.Value", Telerik.Reporting.FilterOperator.Equal, "2"));
            formattingRule2.Style.Font.Name = "Calibri";
            formattingRule2.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(13D);
            formattingRule3.Filters.Add(new Telerik.Reporting.Filter("= Parameters.rpFontSize.Value", Telerik.Reporting.FilterOperator.Equal, "3"));
            formattingRule3.Style.Font.Name = "Calibri";
            formattingRule3.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(14D);
            this.textBox1.ConditionalFormatting.AddRange(new Telerik.Reporting.Drawing.FormattingRule[] {
            formattingRule1,
            formattingRule2,
            formattingRule3});
            this.textBox1.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Inch(2.4000000953674316D), Telerik.Reporting.Drawing.Unit.Inch(0D));
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Telerik.Reporting.Drawing.SizeU(Telerik.Reporting.Drawing.Unit.Cm(3.302D), Telerik.Reporting.Drawing.Unit.Cm(0.50799983739852905D));
            this.textBox1.Style.Color = System.Drawing.Color.Red;
            this.textBox1.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Center;
            this.textBox1.Value = "No data!!!";
            // 
            // detail
            // 
            this.detail.Height = Telerik.Reporting.Drawing.Unit.Inch(0.40000000596046448D);
            this.detail.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.textBox7,
            this.textBox2});
            this.detail.KeepTogether = false;
            this.detail.Name = "detail";
            // 
            // textBox7
            // 
            formattingRule4.Filters.Add(new Telerik.Reporting.Filter("= Parameters.rpFontSize.Value", Telerik.Reporting.FilterOperator.Equal, "1"));
            formattingRule4.Style.Font.Name = "Calibri";
            formattingRule4.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(11D);
            formattingRule5.Filters.Add(new Telerik.Reporting.Filter("= Parameters.rpFontSize.Value", Telerik.Reporting.FilterOperator.Equal, "2"));
            formattingRule5.Style.Font.Name = "Calibri";
            formattingRule5.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(13D);
            formattingRule6.Filters.Add(new Telerik.Reporting.Filter("= Parameters.rpFontSize.Value", Telerik.Reporting.FilterOperator.Equal, "3"));
            formattingRule6.Style.Font.Name = "Calibri";
            formattingRule6.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(14D);
            this.textBox7.ConditionalFormatting.AddRange(new Telerik.Reporting.Drawing.FormattingRule[] {
            formattingRule4,
            formattingRule5,
            formattingRule6});
            this.textBox7.Format = "{0:f}";
            this.textBox7.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Inch(0.1000000014901161D), Telerik.Reporting.Drawing.Unit.Inch(0.1000000014901161D));
            this.textBox7.Name = "textBox7";
            this.textBox7.Size = new Telerik.Reporting.Drawing.SizeU(Telerik.Reporting.Drawing.Unit.Cm(9.398D), Telerik.Reporting.Drawing.Unit.Cm(0.50799983739852905D));
            this.textBox7.Style.Font.Bold = true;
            this.textBox7.Style.Font.Name = "Calibri";
            this.textBox7.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(11D);
            this.textBox7.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
            this.textBox7.Value = "= ToUpper(Brinotec.Modules.Scheduling.Reports.UtilityFunctions.ConvertToDate(Fiel" +
    "ds.AppointmentDate).ToString(\'f\'))";
            // 
            // textBox2
            // 
            this.textBox2.ConditionalFormatting.AddRange(new Telerik.Reporting.Drawing.FormattingRule[] {
            formattingRule1,
            formattingRule2,
            formattingRule3,
            formattingRule1,
            formattingRule2,
            formattingRule3});
            this.textBox2.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Inch(3.7999999523162842D), Telerik.Reporting.Drawing.Unit.Inch(0.1000000014901161D));
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new Telerik.Reporting.Drawing.SizeU(Telerik.Reporting.Drawing.Unit.Inch(2.7000000476837158D), Telerik.Reporting.Drawing.Unit.Cm(0.50799983739852905D));
            this.textBox2.Style.Font.Bold = true;
            this.textBox2.Style.Font.Name = "Calibri";
            this.textBox2.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(11D);
            this.textBox2.Value = "= ToUpper(Fields.ClinicName)";
            // 
            // AppointmentsDS
            // 
            this.AppointmentsDS.DataMember = "GetAppointments";
            this.AppointmentsDS.DataSource = typeof(Brinotec.Modules.Scheduling.Reports.PrintApptLettersReport);
            this.AppointmentsDS.Name = "AppointmentsDS";
            this.AppointmentsDS.Parameters.AddRange(new Telerik.Reporting.ObjectDataSourceParameter[] {
            new Telerik.Reporting.ObjectDataSourceParameter("appointments", typeof(object), "=Parameters.rpAppointments.Value"),
            new Telerik.Reporting.ObjectDataSourceParameter("letterType", typeof(string), "=Parameters.rpLetterType.Value"),
            new Telerik.Reporting.ObjectDataSourceParameter("clinicId", typeof(string), "=Parameters.rpClinicId.Value")});
            // 
            // pageFooterSection1
            // 
            this.pageFooterSection1.Height = Telerik.Reporting.Drawing.Unit.Inch(0.052083333333333336D);
            this.pageFooterSection1.Name = "pageFooterSection1";
            // 
            // PrintApptLettersReport
            // 
            this.DataSource = this.AppointmentsDS;
            group1.GroupFooter = this.groupFooterSection;
            group1.GroupHeader = this.groupHeaderSection;
            group1.Groupings.Add(new Telerik.Reporting.Grouping("=Fields.PatientId"));
            group1.Name = "group";
            group1.Sortings.Add(new Telerik.Reporting.Sorting("=Fields.PatientId", Telerik.Reporting.SortDirection.Asc));
            this.Groups.AddRange(new Telerik.Reporting.Group[] {
            group1});
            this.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.groupHeaderSection,
            this.groupFooterSection,
            this.pageHeaderSection1,
            this.detail,
            this.pageFooterSection1});
            this.Name = "PrintApptLettersReport";
            this.PageSettings.Landscape = false;
            this.PageSettings.Margins = new Telerik.Reporting.Drawing.MarginsU(Telerik.Reporting.Drawing.Unit.Inch(1D), Telerik.Reporting.Drawing.Unit.Inch(1D), Telerik.Reporting.Drawing.Unit.Inch(0.30000001192092896D), Telerik.Reporting.Drawing.Unit.Inch(0.30000001192092896D));
            this.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.Letter;
            reportParameter1.Name = "rpFacilityId";
            reportParameter1.Text = "FacilityId";
            reportParameter1.Value = "";
            reportParameter2.Name = "rpUserId";
            reportParameter2.Text = "UserId";
            reportParameter3.AllowBlank = false;
            reportParameter3.AutoRefresh = true;
            reportParameter3.MultiValue = true;
            reportParameter3.Name = "rpAppointments";
            reportParameter3.Text = "Appointments";
            reportParameter4.AllowBlank = false;
            reportParameter4.AutoRefresh = true;
            reportParameter4.Name = "rpLetterType";
            reportParameter4.Text = "LetterType";
            reportParameter5.AllowNull = true;
            reportParameter5.Name = "rpClinicId";
            reportParameter5.Text = "ClinicId";
            reportParameter6.AllowNull = true;
            reportParameter6.Name = "rpLetterId";
            reportParameter6.Text = "LetterId";
            reportParameter7.Name = "rpPatientHrn";
            reportParameter8.AutoRefresh = true;
            reportParameter8.AvailableValues.DataSource = this.FontSizeDS;
            reportParameter8.AvailableValues.DisplayMember = "Name";
            reportParameter8.AvailableValues.ValueMember = "Size";
            reportParameter8.Name = "rpFontSize";
            reportParameter8.Text = "Font Size";
            reportParameter8.Type = Telerik.Reporting.ReportParameterType.Float;
            reportParameter8.Value = "1";
            this.ReportParameters.Add(reportParameter1);
            this.ReportParameters.Add(reportParameter2);
            this.ReportParameters.Add(reportParameter3);
            this.ReportParameters.Add(reportParameter4);
            this.ReportParameters.Add(reportParameter5);
            this.ReportParameters.Add(reportParameter6);
            this.ReportParameters.Add(reportParameter7);
            this.ReportParameters.Add(reportParameter8);
            this.Style.BackgroundColor = System.Drawing.Color.White;
            this.Width = Telerik.Reporting.Drawing.Unit.Inch(6.5D);
            ((System.ComponentModel.ISupportInitialize)(this.finalSectonLetter1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.patientInfoReport1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.letterGreetingReport1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.letterReport1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        private Telerik.Reporting.PageHeaderSection pageHeaderSection1;
        private Telerik.Reporting.DetailSection detail;
        private Telerik.Reporting.PageFooterSection pageFooterSection1;
        private Telerik.Reporting.ObjectDataSource AppointmentsDS;
        private Telerik.Reporting.SubReport subReport3;
        private PatientInfoReport patientInfoReport1;
        private Telerik.Reporting.SubReport subReport4;
        private LetterGreetingReport letterGreetingReport1;
        private Telerik.Reporting.TextBox textBox7;
        private Telerik.Reporting.TextBox textBox2;
        private Telerik.Reporting.TextBox textBox1;
        private Telerik.Reporting.ObjectDataSource FontSizeDS;
        private Telerik.Reporting.GroupHeaderSection groupHeaderSection;
        private Telerik.Reporting.GroupFooterSection groupFooterSection;
        private Telerik.Reporting.SubReport subReport1;
        private FinalSectonLetter finalSectonLetter1;
        private Telerik.Reporting.SubReport subReport2;
        private LetterReport letterReport1;

    }
}
