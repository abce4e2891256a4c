/*
 * Builds a one-line Telerik letter report that prints a greeting followed by a comma. At render
 * time the LetterDS object data source calls GetLetterInfo with the rpClinicId, rpLetterType and
 * rpLetterId parameter values. GetLetterInfo returns a Caché adapter whose query yields a single
 * Greetings column. The text box passes that field and rpPatientName to
 * UtilityFunctions.GetGreetings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using InterSystems.Data.CacheClient;
using Brinotec.Infrastructure.Core;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;

namespace Brinotec.Modules.Scheduling.Reports
{

    public class LetterGreetingReport : Telerik.Reporting.Report
    {
        private DetailSection detail;
        /// <summary>
        /// The report's only visible item, sized to the full 6.3 inch report width.
        /// </summary>
        private TextBox textBox4;
        /// <summary>
        /// Bound to GetLetterInfo by the string DataMember and by string parameter names, so
        /// renaming the method or its parameters silently breaks the binding.
        /// </summary>
        private ObjectDataSource LetterDS;
        public LetterGreetingReport()
        {
            InitializeComponent();

        }


        /// <summary>
        /// LetterDS calls this by name with the report parameters. A non-empty letterId takes
        /// precedence, and clinicId and letterType are then ignored.
        /// </summary>
        public IDataAdapter GetLetterInfo(string clinicId,string letterType,string letterId)
        {
            using (ReportUnitOfWork unitOfWork = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                var connection = unitOfWork.StartSession();

                var query = new StringBuilder();
                // Set in both branches, and it always feeds the query's single positional ?
                // placeholder.
                string parameterValue;

                // IsNullOrEmpty treats "" like null, so an empty letterId falls through to the
                // clinic lookup.
                if (!string.IsNullOrEmpty(letterId))
                {
                    query.Append("select ");
                    query.Append("GREETINGS_TO_PARENTS as Greetings from BMW.letter where ien = ?");
                    parameterValue = letterId;
                }
                else
                {
                    // The clinic row is the outer query, so a clinic whose default letter points
                    // to no letter still returns a row, with a null greeting.
                    query.Append("select (select ");
                    query.Append("GREETINGS_TO_PARENTS as Greetings from BMW.letter where ien =");

                    // The match is case-sensitive, so "n" takes the default branch. For "N" the
                    // query reads "select (select GREETINGS_TO_PARENTS as Greetings from
                    // BMW.letter where ien =NO_SHOW_LETTER) as Greetings from
                    // BMW.hospital_location where IEN = ?".
                    switch (letterType)
                    {
                        case "N":
                            query.Append("NO_SHOW_LETTER) as Greetings");
                            break;
                        case "C":
                            query.Append("CLINIC_CANCELLATION_LETTER) as Greetings");
                            break;
                        case "P":
                            query.Append("PREAPPOINTMENT_LETTER) as Greetings");
                            break;
                        case "A":
                            query.Append("APPT__CANCELLATION_LETTER) as Greetings");
                            break;
                        default:
                            // An unrecognized letter type looks up letter ien 0 instead of a
                            // clinic default column.
                            query.Append("0) as Greetings");
                            break;
                    }
                    query.Append(" from BMW.hospital_location where IEN = ?");
                    parameterValue = clinicId;
                }

                // The adapter is returned unfilled, and the query runs when the reporting engine
                // fills it.
                var adapter = new CacheDataAdapter(query.ToString(), (CacheADOConnection)connection);
                var parameter = adapter.SelectCommand.CreateParameter();
                // A null id is sent as DBNull, because a parameter whose Value is null counts as
                // unset in ADO.NET.
                parameter.Value = (object)parameterValue ?? DBNull.Value;
                // Exactly one parameter is added, matching the one placeholder that either branch
                // emits.
                adapter.SelectCommand.Parameters.Add(parameter);
                return adapter;
            }
        }

       
        /// <summary>
        /// rpFontSize "1", "2" or "3" selects 13, 15 or 17 pt Calibri. Any other value keeps the
        /// base 13 pt.
        /// </summary>
        private void InitializeComponent()
        {
            Telerik.Reporting.Drawing.FormattingRule formattingRule1 = new Telerik.Reporting.Drawing.FormattingRule();
            Telerik.Reporting.Drawing.FormattingRule formattingRule2 = new Telerik.Reporting.Drawing.FormattingRule();
            Telerik.Reporting.Drawing.FormattingRule formattingRule3 = new Telerik.Reporting.Drawing.FormattingRule();
            Telerik.Reporting.ReportParameter ClinicRp = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter LetterTypeRp = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter LetterIdRp = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter PatientNameRp = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter FontSizeRp = new Telerik.Reporting.ReportParameter();
            this.detail = new Telerik.Reporting.DetailSection();
            this.textBox4 = new Telerik.Reporting.TextBox();
            this.LetterDS = new Telerik.Reporting.ObjectDataSource();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.detail.Height = Telerik.Reporting.Drawing.Unit.Inch(0.2D);
            this.detail.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.textBox4});
            this.detail.Name = "detail";

            formattingRule1.Filters.Add(new Telerik.Reporting.Filter("= Parameters.rpFontSize.Value", Telerik.Reporting.FilterOperator.Equal, "1"));
            formattingRule1.Style.Font.Name = "Calibri";
            formattingRule1.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(13D);
            formattingRule2.Filters.Add(new Telerik.Reporting.Filter("= Parameters.rpFontSize.Value", Telerik.Reporting.FilterOperator.Equal, "2"));
            formattingRule2.Style.Font.Name = "Calibri";
            formattingRule2.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(15D);
            formattingRule3.Filters.Add(new Telerik.Reporting.Filter("= Parameters.rpFontSize.Value", Telerik.Reporting.FilterOperator.Equal, "3"));
            formattingRule3.Style.Font.Name = "Calibri";
            formattingRule3.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(17D);
            this.textBox4.ConditionalFormatting.AddRange(new Telerik.Reporting.Drawing.FormattingRule[] {
            formattingRule1,
            formattingRule2,
            formattingRule3});
            this.textBox4.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Inch(0D), Telerik.Reporting.Drawing.Unit.Inch(0D));
            this.textBox4.Name = "textBox4";
            this.textBox4.Size = new Telerik.Reporting.Drawing.SizeU(Telerik.Reporting.Drawing.Unit.Inch(6.3D), Telerik.Reporting.Drawing.Unit.Inch(0.2D));
            this.textBox4.Style.Font.Name = "Calibri";
            this.textBox4.Style.Font.Size = Telerik.Reporting.Drawing.Unit.Point(13D);
            this.textBox4.Value = "= Brinotec.Modules.Scheduling.Reports.UtilityFunctions.GetGreetings(Fields.Greetings, Parameters.rpPatientName.Value) + \',\'";
            // LetterDS
            this.LetterDS.DataMember = "GetLetterInfo";
            this.LetterDS.DataSource = typeof(LetterGreetingReport);
            this.LetterDS.Name = "LetterDS";
            this.LetterDS.Parameters.AddRange(new Telerik.Reporting.ObjectDataSourceParameter[] {
            new Telerik.Reporting.ObjectDataSourceParameter("clinicId", typeof(string), "=Parameters.rpClinicId.Value"),
            new Telerik.Reporting.ObjectDataSourceParameter("letterType", typeof(string), "=Parameters.rpLetterType.Value"),
            new Telerik.Reporting.ObjectDataSourceParameter("letterId", typeof(string), "=Parameters.rpLetterId.Value")});
            // LetterGreetingReport
            this.DataSource = this.LetterDS;
            this.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.detail});
            this.Name = "LetterGreetingReport";
            this.PageSettings.Margins = new Telerik.Reporting.Drawing.MarginsU(Telerik.Reporting.Drawing.Unit.Inch(1D), Telerik.Reporting.Drawing.Unit.Inch(1D), Telerik.Reporting.Drawing.Unit.Inch(1D), Telerik.Reporting.Drawing.Unit.Inch(1D));
            this.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.Letter;
            
            ClinicRp.Name = "rpClinicId";
            ClinicRp.Text = "ClinicId";
            LetterTypeRp.Name = "rpLetterType";
            LetterTypeRp.Text = "LetterType";
            LetterIdRp.AllowNull = true;
            LetterIdRp.Name = "rpLetterId";
            LetterIdRp.Text = "LetterId";
            PatientNameRp.Name = "rpPatientName";
            PatientNameRp.Text = "PatientName";
            FontSizeRp.Name = "rpFontSize";
            this.ReportParameters.Add(ClinicRp);
            this.ReportParameters.Add(LetterTypeRp);
            this.ReportParameters.Add(LetterIdRp);
            this.ReportParameters.Add(PatientNameRp);
            this.ReportParameters.Add(FontSizeRp);
            this.Style.BackgroundColor = System.Drawing.Color.White;
            this.Width = Telerik.Reporting.Drawing.Unit.Inch(6.3D);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
    }
}
