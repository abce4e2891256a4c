/*
 * Fetches one letter section, initial or final, and shows it in a single text box that fills the
 * detail band. The object data source passes four report parameters to GetLetterInfo, which builds
 * a one-placeholder query that aggregates the matching letter text into one XML value in a Letter
 * column. A fifth parameter, rpFontSize, sets the text box font size through conditional
 * formatting.
 */
using System;
using System.Data;
using System.Drawing;
using InterSystems.Data.CacheClient;
using Brinotec.Infrastructure.Core;
using System.Text;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;

namespace Brinotec.Modules.Scheduling.Reports
{
    /// <summary>
    /// Summary description for LetterReport.
    /// </summary>
    public class LetterReport : Report
    {
        private DetailSection detail;
        private Telerik.Reporting.TextBox htmlTextBox1;
        private ObjectDataSource LetterInfoDS;

        public LetterReport()
        {
            //
            // Required for telerik Reporting designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// With no letterId, the letter is found through the clinic: an inner select reads the
        /// letter column named by letterType from the hospital_location row whose IEN equals
        /// clinicId. Otherwise letterId is matched directly. Both paths have exactly one
        /// placeholder, bound below.
        /// </summary>
        public IDataAdapter GetLetterInfo(string clinicId, string letterType, bool header, string letterId)
        {
            using (ReportUnitOfWork unitOfWork = (ReportsContainerProvider.Instance.GetUnitOfWork()))
            {
                CacheConnection conn = unitOfWork.StartSession();

                StringBuilder query = new StringBuilder();
                string parameterName;
                string parameterValue;
                if (string.IsNullOrEmpty(letterId))
                {
                    query.Append("SELECT XMLAGG(XMLELEMENT(\"TAG\",Letter)) As Letter From(");
                    // header picks the INITIAL_SECTION view; false picks the FINAL_SECTION view.
                    query.Append(header ? "select INITIAL_SECTION_OF_LETTER as Letter" + " from bmw_bsf_vw.INITIAL_SECTION_OF_LETTER_407_5C407_52 " +
                                          "where letter in (select (select letter from bmw_bsf_vw.INITIAL_SECTION_OF_LETTER_407_5C407_52 where letter ="
                                        : "select FINAL_SECTION_OF_LETTER as Letter from bmw_bsf_vw.FINAL_SECTION_OF_LETTER_407_5C407_53 where letter in (" +
                                        "select (select letter from bmw_bsf_vw.FINAL_SECTION_OF_LETTER_407_5C407_53 where letter =");

                    // Example: letterType "C" appends CLINIC_CANCELLATION_LETTER) as the column
                    // read from hospital_location. An unknown code appends the literal 0 instead.
                    switch (letterType)
                    {
                        case "N":
                            query.Append("NO_SHOW_LETTER)");
                            break;
                        case "C":
                            query.Append("CLINIC_CANCELLATION_LETTER)");
                            break;
                        case "P":
                            query.Append("PREAPPOINTMENT_LETTER)");
                            break;
                        case "A":
                            query.Append("APPT__CANCELLATION_LETTER)");
                            break;
                        default:
                            query.Append("0)");
                            break;
                    }

                    // This closes the IN list, and the next line closes the derived table opened
                    // by the XMLAGG wrapper.
                    query.Append(" from BMW.hospital_location where IEN=?)");
                    query.Append(")");
                    parameterName = "clinicId";
                    parameterValue = clinicId;
                }
                else
                {
                    query.Append("SELECT XMLAGG(XMLELEMENT(\"TAG\",Letter)) As Letter From(");
                    query.Append(header ?
                               "select INITIAL_SECTION_OF_LETTER as Letter" + " from bmw_bsf_vw.INITIAL_SECTION_OF_LETTER_407_5C407_52 " +
                               "where letter ="
                               : "select FINAL_SECTION_OF_LETTER as Letter from bmw_bsf_vw.FINAL_SECTION_OF_LETTER_407_5C407_53 where letter =");
                    query.Append("?");
                    
                    query.Append(")");
                    parameterName = "letterId";
                    parameterValue = letterId;
                }

                CacheDataAdapter adapter = new CacheDataAdapter(query.ToString(), (CacheADOConnection)conn);
                IDbCommand command = ((IDbDataAdapter)adapter).SelectCommand;
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = parameterName;
                // A null value is sent as DBNull.Value, so the placeholder is bound to a database
                // null.
                parameter.Value = (object)parameterValue ?? DBNull.Value;
                command.Parameters.Add(parameter);
                return adapter;
            }
        }

        /// <summary>
        /// Values of "1", "2" and "3" for rpFontSize give 13, 15 and 16 point Calibri. Any other
        /// value keeps the base 13 point style. The data source parameter names match
        /// GetLetterInfo's arguments. rpLetterId allows null, which lets the clinic lookup path
        /// run.
        /// </summary>
        private void InitializeComponent()
        {
            FormattingRule formattingRule1 = new FormattingRule();
            FormattingRule formattingRule2 = new FormattingRule();
            FormattingRule formattingRule3 = new FormattingRule();
            ReportParameter reportParameter1 = new ReportParameter();
            ReportParameter reportParameter2 = new ReportParameter();
            ReportParameter reportParameter3 = new ReportParameter();
            ReportParameter reportParameter4 = new ReportParameter();
            ReportParameter reportParameter5 = new ReportParameter();
            this.detail = new DetailSection();
            this.htmlTextBox1 = new Telerik.Reporting.TextBox();
            this.LetterInfoDS = new ObjectDataSource();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // detail
            // 
            this.detail.Height = Unit.Inch(0.2);
            this.detail.Items.AddRange(new ReportItemBase[] {
            this.htmlTextBox1});
            this.detail.Name = "detail";
            // 
            // htmlTextBox1
            // 
            formattingRule1.Filters.Add(new Filter("= Parameters.rpFontSize.Value", FilterOperator.Equal, "1"));
            formattingRule1.Style.Font.Name = "Calibri";
            formattingRule1.Style.Font.Size = Unit.Point(13D);
            formattingRule2.Filters.Add(new Filter("= Parameters.rpFontSize.Value", FilterOperator.Equal, "2"));
            formattingRule2.Style.Font.Name = "Calibri";
            formattingRule2.Style.Font.Size = Unit.Point(15D);
            formattingRule3.Filters.Add(new Filter("= Parameters.rpFontSize.Value", FilterOperator.Equal, "3"));
            formattingRule3.Style.Font.Name = "Calibri";
            formattingRule3.Style.Font.Size = Unit.Point(16D);
            this.htmlTextBox1.ConditionalFormatting.AddRange(new FormattingRule[] {
            formattingRule1,
            formattingRule2,
            formattingRule3});
            this.htmlTextBox1.Docking = DockingStyle.Fill;
            this.htmlTextBox1.KeepTogether = false;
            this.htmlTextBox1.Location = new PointU(Unit.Inch(0D), Unit.Inch(0D));
            this.htmlTextBox1.Name = "htmlTextBox1";
            this.htmlTextBox1.Size = new SizeU(Unit.Inch(6.5), Unit.Inch(0.2));
            this.htmlTextBox1.Style.Font.Name = "Calibri";
            this.htmlTextBox1.Style.Font.Size = Unit.Point(13D);
            this.htmlTextBox1.Value = "=Brinotec.Modules.Scheduling.Reports.UtilityFunctions.ReplaceNewline(Fields.Letter)";
            // 
            // LetterInfoDS
            // 
            this.LetterInfoDS.DataMember = "GetLetterInfo";
            this.LetterInfoDS.DataSource = typeof(LetterReport);
            this.LetterInfoDS.Name = "LetterInfoDS";
            this.LetterInfoDS.Parameters.AddRange(new ObjectDataSourceParameter[] {
            new ObjectDataSourceParameter("clinicId", typeof(string), "=Parameters.rpClinicId.Value"),
            new ObjectDataSourceParameter("letterType", typeof(string), "=Parameters.rpLetterType.Value"),
            new ObjectDataSourceParameter("header", typeof(bool), "=Parameters.rpIsHeader.Value"),
            new ObjectDataSourceParameter("letterId", typeof(string), "=Parameters.rpLetterId.Value")});
            // 
            // LetterReport
            // 
            this.DataSource = this.LetterInfoDS;
            this.Items.AddRange(new ReportItemBase[] {
            this.detail});
            this.Name = "LetterReport";
            this.PageSettings.Landscape = false;
            this.PageSettings.Margins = new MarginsU(Unit.Inch(1D), Unit.Inch(1D), Unit.Inch(1D), Unit.Inch(1D));
            this.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.Letter;
            reportParameter1.Name = "rpClinicId";
            reportParameter1.Text = "ClinicId";
            reportParameter2.Name = "rpLetterType";
            reportParameter2.Text = "LetterType";
            reportParameter3.Name = "rpIsHeader";
            reportParameter3.Text = "IsHeader";
            reportParameter3.Type = ReportParameterType.Boolean;
            reportParameter4.AllowNull = true;
            reportParameter4.Name = "rpLetterId";
            reportParameter4.Text = "LetterId";
            reportParameter5.Name = "rpFontSize";
            this.ReportParameters.Add(reportParameter1);
            this.ReportParameters.Add(reportParameter2);
            this.ReportParameters.Add(reportParameter3);
            this.ReportParameters.Add(reportParameter4);
            this.ReportParameters.Add(reportParameter5);
            this.Style.BackgroundColor = Color.White;
            this.Width = Unit.Inch(6.5);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
