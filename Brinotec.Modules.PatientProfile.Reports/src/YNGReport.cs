/*
 * Builds a patient list report with Telerik Reporting. Picker values chosen by the user reach
 * YoungPatientsDS, which calls GetYoungPatients. That method composes a SQL query on a Caché
 * connection, filtered by age group, coverage words, patient status and facility. Each patient row
 * shows demographics and a coverage subreport. Before binding, YNGReport_ItemDataBinding picks the
 * subreport class, and after table1 binds, table1_ItemDataBound writes a count line. ArrayToString
 * flattens the multi-value coverage parameter into one string, which both the query and the
 * subreport parameters use.
 */
namespace Brinotec.Modules.PatientProfile.Reports {
    using System;
    using Telerik.Reporting;
    using Telerik.Reporting.Drawing;
    using Brinotec.Infrastructure.Core;
    using Ninject;
    using System.Collections.Generic;
    using System.Linq;
    using Brinotec.Modules.PatientInsurance.Reports;
    using System.Data;
    using System.Text;

    /// <summary>
    /// Young patient report class
    /// </summary>
    public class YNGReport : Telerik.Reporting.Report {
        private PageHeaderSection pageHeaderSection1;
        private DetailSection detail;
        private PageFooterSection pageFooterSection1;
        /// <summary>
        /// Feeds table1 by calling GetYoungPatients with rpReportType, the joined rvellaToType,
        /// rpPatients and rpFacilityId, as mapped in InitializeComponent.
        /// </summary>
        private ObjectDataSource YoungPatientsDS;
        private TextBox textBox106;
        private TextBox textBox12;
        private TextBox textBox15;
        private TextBox textBox8;
        /// <summary>
        /// Receives the row's ROWID as patientId and the joined coverage text under two parameter
        /// names. Its ReportSource is replaced whenever YNGReport_ItemDataBinding gets a processing
        /// report.
        /// </summary>
        private SubReport subReport1;
        private Table table1;
        private Panel panel3;
        private TextBox textBox72;
        private TextBox textBox16;
        private TextBox textBox9;
        private TextBox tbInsurance;
        private Panel panel2;
        private TextBox textBox1;
        private TextBox textBox2;
        private TextBox textBox5;
        private TextBox textBox3;
        private TextBox textBox4;
        private TextBox textBox7;
        private TextBox textBox6;
        private TextBox textBox11;
        private TextBox textBox13;
        private TextBox textBox14;
        private TextBox textBox17;
        /// <summary>
        /// This is the subreport source set at design time. It stays in use only if the binding
        /// handler does not replace it.
        /// </summary>
        private ResourceReport resourceReport1;
        /// <summary>
        /// Starts empty and is filled only by table1_ItemDataBound for the report types that
        /// handler checks.
        /// </summary>
        private TextBox tbTotalCount;
        /// <summary>
        /// Together with ReportTypesDS and ReportPatientStatusDS, supplies picker values by reading
        /// the static members of this class.
        /// </summary>
        private ObjectDataSource ReportPatientTypeDS;
        private TextBox tbTotalCount1;
        private ObjectDataSource ReportTypesDS;
        private ObjectDataSource ReportPatientStatusDS;
        /// <summary>
        /// InitializeComponent creates the sections, data sources, parameters and event hookups, so
        /// the report has none of them without this call.
        /// </summary>
        public YNGReport() {
            //
            // Required for telerik Reporting designer support
            //
            this.InitializeComponent();
        }

        /// <summary>
        /// Builds the SQL in a fixed order: select and joins, the current-coverage filter, the OR
        /// group for coverage, the age filter, the status filter and the facility marker. It
        /// returns the adapter without running the command. resourceType must not be null, because
        /// Contains is called on it before any check.
        /// </summary>
        public static IDataAdapter GetYoungPatients(string resourceId, string resourceType,string patientStatus,string facilityId) {
            using (var uow = ReportsContainerProvider.Instance.GetUnitOfWork()) {
                // StartSession's result is cast, so the unit of work must return a Caché
                // connection or the cast throws.
                InterSystems.Data.CacheClient.CacheConnection conn =
                                (InterSystems.Data.CacheClient.CacheConnection)uow.StartSession();

                StringBuilder sb = new StringBuilder();
                
                // ar.ROWID is selected so that DISTINCT keeps one row per patient and alternate
                // resource pair. A patient with two coverages therefore appears twice.
                sb.Append("select DISTINCT ar.ROWID as abcde, pdv.ROWID, pdv.NAME,pdv.PRINTABLE_SSN,pdv.DATE_OF_BIRTH,pdv.ADDRESS_STREET_LINE1,pdv.ADDRESS_CITY,");
                // The inner join on health record number keeps only patients with a chart record.
                // The left join on State keeps patients without a state, and their STATE is null.
                sb.Append("	pdv.ADDRESS_ZIP_CODE,pdv.ADDRESS_RESIDENCE_PHONE, st.ABBREVIATION as STATE,hrn.HEALTH_RECORD_NO_ as CHART_NO from BMW.AG_PATIENT_DEMOGRAPHICS_VIEW as pdv left outer join BMW.State as st on pdv.ADDRESS_STATE_ID=st.IEN inner join BMW.health_record_no__9000001c9000001_41 hrn on pdv.ROWID=hrn.patient ");
                // The inner join to eligibility keeps only coverages that have an eligibility row.
                // WHERE 1=1 lets every later filter begin with AND.
                sb.Append(" inner join BMW.AG_ALTERNATE_RESOURCE_VIEW ar on pdv.ROWID=ar.PATIENT  INNER JOIN BMW.AG_RESOURCE_ELIGIBILITY_VIEW re on ar.ROWID=re.PARENT_ID WHERE 1=1 ");
                // Coverage counts as current when it has no end date or ends today or later. The
                // date is compared as yyyy-MM-dd text.
                sb.Append(" AND (re.END_DATE is NULL OR re.END_DATE >= '" + DateTime.Today.ToString("yyyy-MM-dd") + "') ");
                // Wraps the coverage choices in parentheses so their ORs don't merge with the
                // surrounding ANDs.
                sb.Append(" and ( ");
                // resourceType is the joined string from ArrayToString. Only the words Medicare,
                // Railroad, Medicaid and Private in ReportTypes add filters here.
                if (resourceType.ToString().Contains("Medicare")) {
                    // Medicare and Medicaid are matched by the text MC or MD anywhere in the
                    // alternate resource row ID, not by a type column.
                    sb.Append("  ar.rowid LIKE '%MC%' OR ");
                }
                if (resourceType.ToString().Contains("Railroad")) {
                    // Railroad and Private are matched on the TYPE column, and the literal is
                    // compared exactly.
                    sb.Append(" ar.TYPE = 'RAIL ROAD' OR ");
                }
                if (resourceType.ToString().Contains("Medicaid")) {
                    sb.Append(" ar.rowid LIKE '%MD%' OR ");
                }
                if (resourceType.ToString().Contains("Private")) {
                    sb.Append("  ar.TYPE = 'PRIVATE' OR ");
                }
                // Every coverage clause ends in "OR ", so the last three characters are "OR " and
                // the first two of them are cut. This leaves "... = 'PRIVATE'  ) ". If no coverage
                // word matched, the text ends in "( " and nothing is removed.
                if (sb.ToString().Substring(sb.Length - 3, 2) == "OR") {
                    sb.Remove(sb.Length - 3, 2);
                }
                sb.Append(" ) ");
                // resourceId carries the rpReportType value. "All Patients" matches neither branch
                // and adds no age filter.
                if(resourceId== "Patients under 18 years") {
                    // Born after the date 18 years ago means the patient is younger than 18 today.
                    // The 65-year branch uses the opposite test, so the cutoff day itself is
                    // excluded from both groups.
                    sb.Append("  and pdv.DATE_OF_BIRTH > '" + (DateTime.Now.AddYears(-18)).ToString("yyyy-MM-dd") + "'");
                } else if(resourceId== "Patients above 65 years") {
                    // The cutoff comes from DateTime.Now, but the yyyy-MM-dd format drops the
                    // time, so only the date part is compared.
                    sb.Append("   and pdv.DATE_OF_BIRTH < '" + (DateTime.Now.AddYears(-65)).ToString("yyyy-MM-dd") + "'");
                }
                // "All", and any other status text, adds no status filter.
                if(patientStatus== "Active") {
                    // Active means the chart record has no record status.
                    sb.Append(" and hrn.record_status is null ");
                }
                if(patientStatus== "Deceased") {
                    // Status values are compared exactly, so only one of the two ifs can match a
                    // given value.
                    sb.Append(" and pdv.DATE_OF_DEATH is not null");
                }
                // This is the only positional marker, and it is bound by the single parameter
                // added below.
                sb.Append(" and hrn.HEALTH_RECORD_FAC =?");

                // The adapter's select command runs on conn, which this method got from the unit
                // of work.
                var adapter = new InterSystems.Data.CacheClient.CacheDataAdapter(sb.ToString(),conn);
                // The parameter is created from the select command, so it has the Caché provider's
                // parameter type.
                IDbDataParameter facilityParameter = adapter.SelectCommand.CreateParameter();
                facilityParameter.ParameterName = "facilityId";
                // A null facility is sent as DBNull rather than left unset.
                facilityParameter.Value = (object)facilityId ?? DBNull.Value;
                adapter.SelectCommand.Parameters.Add(facilityParameter);
                return adapter;
            }
        }
        public static string LoggedInUserName() {
            return "ADMIN, SYSTEM";
        }
        public static string FacilityName() {
            return "2010 DEMO HOSPITAL";
        }
        /// <summary>
        /// These strings feed the rpReportType picker and must match the literals compared in
        /// GetYoungPatients, YNGReport_ItemDataBinding and table1_ItemDataBound.
        /// </summary>
        public static List<string> ReportPatientType {
            get {
                // A new list is built on every read, so changes a caller makes to it never reach
                // later reads.
                return new List<string>() {
                "All Patients",
                "Patients under 18 years",
                "Patients above 65 years"
                };
            }
        }
        /// <summary>
        /// These values feed the rpPatients picker. Only "Active" and "Deceased" change the query.
        /// </summary>
        public static List<string> ReportPatientStatus {
            get {
                return new List<string>() {
                "All",
                "Active",
                "Deceased"
                };
            }
        }

        /// <summary>
        /// These values feed the multi-value rvellaToType picker. Part letters do not affect the
        /// query, because only the leading word is matched.
        /// </summary>
        public static string[] ReportTypes {
            get {
                return new string[] {
                "Medicare Part A",
                "Medicare Part B",
                "Medicare Part D",
                "Railroad Part A",
                "Railroad Part B",
                "Railroad Part D",
                "Medicaid",
                "Private"
                };
            }
        }

        /// <summary>
        /// The seed is a single comma and items are appended with no separator, so
        /// {"Medicaid","Private"} becomes ",MedicaidPrivate" and then "MedicaidPrivate". An empty
        /// array gives ",", which becomes "". The Contains checks in GetYoungPatients only look for
        /// substrings, so the joined form is enough for them.
        /// </summary>
        public static string ArrayToString(object[] obj) {
            // Each element is appended by string concatenation. A null element adds nothing, and
            // other objects add their ToString text.
            string stringValue = obj.Aggregate(",",
                                        (current, o) => current + o);
            if (string.IsNullOrEmpty(stringValue)) {
                return stringValue;
            }
            // Removes the leading comma that the seed added.
            return stringValue.Remove(0, 1);

        }

        /// <summary>
        /// Picks the insurance subreport per run from rpReportType and rvellaToType. Age-based
        /// reports and a single "Private" selection use AlternateResourceReport, and all others use
        /// ResourceReport.
        /// </summary>
        private void YNGReport_ItemDataBinding(object sender, EventArgs e) {

            // The handler works on the processing report only to read parameter values. It changes
            // the definition items subReport1 and tbInsurance before data binding.
            Telerik.Reporting.Processing.Report report = sender as Telerik.Reporting.Processing.Report;
            if (report != null) {
                string reportType = report.Parameters["rpReportType"].Value as string;
                object[] resourceTypes = report.Parameters["rvellaToType"].Value as object[];
                // A single-valued parameter arrives as a string and is used as it is. An array is
                // joined, so {"Private"} gives "Private" and passes the test below, while
                // {"Private","Medicaid"} gives "PrivateMedicaid" and does not.
                string resourceType = resourceTypes != null ? ArrayToString(resourceTypes) : report.Parameters["rvellaToType"].Value as string;
                if (reportType == "Patients above 65 years" || reportType == "Patients under 18 years" || resourceType == "Private") {
                    this.subReport1.Visible = true;
                    this.tbInsurance.Visible = true;
                    // A new subreport instance is created each time the report binds.
                    subReport1.ReportSource = new AlternateResourceReport();
                } else {
                    this.subReport1.Visible = true;
                    this.tbInsurance.Visible = true;
                    subReport1.ReportSource = new ResourceReport();
                }
            }

            // This runs after both branches, so tbInsurance always ends hidden once the report
            // binds.
            this.tbInsurance.Visible = false;
        }

        private void YNGReport_ItemDataBound(object sender, EventArgs e) {
            
        }

        private void table1_ItemDataBound(object sender, EventArgs e) {
            // sender is the table instance at processing time, which holds the generated rows.
            Telerik.Reporting.Processing.Table table = sender as Telerik.Reporting.Processing.Table;

            // This handler can run before rows exist, and in that case it leaves the total text
            // unchanged.
            if (table == null || table.Rows == null) {
                return;
            }

            // The owning report is needed to read rpReportType, because the table has no
            // parameters of its own.
            Telerik.Reporting.Processing.Report report = table.Report;

            if (report == null) {
                return;
            }
            // Compared with exact literals. "All Patients" matches no branch, so tbTotalCount
            // stays empty.
            string reportType = report.Parameters["rpReportType"].Value as string;
            
            if(reportType == "Patients above 65 years") {
                // The table's row count includes the column header row built from panel2, so one
                // is subtracted. For example, 11 rows print as 10 patients.
                tbTotalCount.Value= "Total number of patients 65 yrs or older : "+(table.Rows.Count - 1).ToString();
            } else if(reportType == "Patients under 18 years") {
                tbTotalCount.Value = "Total number of patients 18 yrs or younger : " + (table.Rows.Count - 1).ToString();
            } else if(reportType=="MCMD") {
                tbTotalCount.Value = "Total number of MEDICARE/MEDICAID patients : " + (table.Rows.Count - 1).ToString();
            } else if(reportType=="MC") {
                tbTotalCount.Value = "Total number of MEDICARE patients : " + (table.Rows.Count - 1).ToString();
            } else if(reportType=="MD") {
                // Every branch subtracts the header row the same way, so a table that holds only
                // its header prints 0.
                tbTotalCount.Value = "Total number of MEDICAID patients : " + (table.Rows.Count - 1).ToString();
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for telerik Reporting designer support
        /// - do not modify
        /// the contents of this method with the code editor
        /// </summary>
        private void InitializeComponent() {
			TableGroup tableGroup1 = new TableGroup();
			TableGroup tableGroup2 = new TableGroup();
			ReportParameter reportParameter1 = new ReportParameter();
			ReportParameter reportParameter2 = new ReportParameter();
			ReportParameter reportParameter3 = new ReportParameter();
			ReportParameter reportParameter4 = new ReportParameter();
			ReportParameter reportParameter5 = new ReportParameter();
			ReportParameter reportParameter6 = new ReportParameter();
			Telerik.Reporting.Drawing.StyleRule styleRule4 = new Telerik.Reporting.Drawing.StyleRule();
			Telerik.Reporting.Drawing.StyleRule styleRule5 = new Telerik.Reporting.Drawing.StyleRule();
			Telerik.Reporting.Drawing.DescendantSelector descendantSelector3 = new Telerik.Reporting.Drawing.DescendantSelector();
			Telerik.Reporting.Drawing.StyleRule styleRule6 = new Telerik.Reporting.Drawing.StyleRule();
			Telerik.Reporting.Drawing.DescendantSelector descendantSelector4 = new Telerik.Reporting.Drawing.DescendantSelector();
			this.panel2 = new Telerik.Reporting.Panel();
			this.textBox1 = new Telerik.Reporting.TextBox();
			this.textBox2 = new Telerik.Reporting.TextBox();
			this.textBox5 = new Telerik.Reporting.TextBox();
			this.textBox3 = new Telerik.Reporting.TextBox();
			this.textBox4 = new Telerik.Reporting.TextBox();
			this.pageHeaderSection1 = new Telerik.Reporting.PageHeaderSection();
			this.textBox7 = new Telerik.Reporting.TextBox();
			this.textBox6 = new Telerik.Reporting.TextBox();
			this.detail = new Telerik.Reporting.DetailSection();
			this.table1 = new Telerik.Reporting.Table();
			this.panel3 = new Telerik.Reporting.Panel();
			this.textBox72 = new Telerik.Reporting.TextBox();
			this.textBox12 = new Telerik.Reporting.TextBox();
			this.textBox15 = new Telerik.Reporting.TextBox();
			this.textBox106 = new Telerik.Reporting.TextBox();
			this.textBox8 = new Telerik.Reporting.TextBox();
			this.textBox16 = new Telerik.Reporting.TextBox();
			this.textBox9 = new Telerik.Reporting.TextBox();
			this.tbInsurance = new Telerik.Reporting.TextBox();
			this.tbTotalCount = new Telerik.Reporting.TextBox();
			this.tbTotalCount1 = new Telerik.Reporting.TextBox();
			this.pageFooterSection1 = new Telerik.Reporting.PageFooterSection();
			this.textBox11 = new Telerik.Reporting.TextBox();
			this.textBox13 = new Telerik.Reporting.TextBox();
			this.textBox14 = new Telerik.Reporting.TextBox();
			this.textBox17 = new Telerik.Reporting.TextBox();
			this.subReport1 = new Telerik.Reporting.SubReport();
			this.resourceReport1 = new Brinotec.Modules.PatientProfile.Reports.ResourceReport();
			this.YoungPatientsDS = new Telerik.Reporting.ObjectDataSource();
			this.ReportPatientTypeDS = new Telerik.Reporting.ObjectDataSource();
			this.ReportPatientStatusDS = new Telerik.Reporting.ObjectDataSource();
			this.ReportTypesDS = new Telerik.Reporting.ObjectDataSource();
			((System.ComponentModel.ISupportInitialize)(this.resourceReport1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// panel2
			// 
			this.panel2.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.textBox1,
            this.textBox2,
            this.textBox5,
            this.textBox3,
            this.textBox4});
			this.panel2.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(3.9498012483818457E-05D))))));
			this.panel2.Name = "panel2";
			this.panel2.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(6.5D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.3129138648509979D))))));
			this.panel2.Style.BackgroundColor = System.Drawing.Color.Transparent;
			this.panel2.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Solid;
			this.panel2.Style.BorderWidth.Bottom = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(0.699999988079071D)))));
			this.panel2.Style.Font.Name = "Calibri";
			this.panel2.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(11D)))));
			this.panel2.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			// 
			// textBox1
			// 
			this.textBox1.CanGrow = false;
			this.textBox1.Format = "{0:d}";
			this.textBox1.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(4.400000095367432D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.0005467732553370297D))))));
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.9999997019767761D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.28999999165534973D))))));
			this.textBox1.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox1.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Solid;
			this.textBox1.Style.BorderWidth.Bottom = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(0.699999988079071D)))));
			this.textBox1.Style.Color = System.Drawing.Color.Black;
			this.textBox1.Style.Font.Bold = true;
			this.textBox1.Style.Font.Name = "Calibri";
			this.textBox1.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(11D)))));
			this.textBox1.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox1.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox1.Value = "Date Of Birth";
			// 
			// textBox2
			// 
			this.textBox2.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(3.941853719879873E-05D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))));
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(2.0999605655670166D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.28999999165534973D))))));
			this.textBox2.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox2.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Solid;
			this.textBox2.Style.BorderWidth.Bottom = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(0.699999988079071D)))));
			this.textBox2.Style.Color = System.Drawing.Color.Black;
			this.textBox2.Style.Font.Bold = true;
			this.textBox2.Style.Font.Name = "Calibri";
			this.textBox2.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(11D)))));
			this.textBox2.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox2.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox2.Value = "Name";
			// 
			// textBox5
			// 
			this.textBox5.CanGrow = false;
			this.textBox5.Format = "{0:d}";
			this.textBox5.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(3.200000047683716D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.0005467732553370297D))))));
			this.textBox5.Name = "textBox5";
			this.textBox5.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1.2000001668930054D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.28999999165534973D))))));
			this.textBox5.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox5.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Solid;
			this.textBox5.Style.BorderWidth.Bottom = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(0.699999988079071D)))));
			this.textBox5.Style.Color = System.Drawing.Color.Black;
			this.textBox5.Style.Font.Bold = true;
			this.textBox5.Style.Font.Name = "Calibri";
			this.textBox5.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(11D)))));
			this.textBox5.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox5.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox5.Value = "Home Phone";
			// 
			// textBox3
			// 
			this.textBox3.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(5.400000095367432D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))));
			this.textBox3.Name = "textBox3";
			this.textBox3.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1.0998817682266235D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.28999999165534973D))))));
			this.textBox3.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox3.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Solid;
			this.textBox3.Style.BorderWidth.Bottom = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(0.699999988079071D)))));
			this.textBox3.Style.Color = System.Drawing.Color.Black;
			this.textBox3.Style.Font.Bold = true;
			this.textBox3.Style.Font.Name = "Calibri";
			this.textBox3.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(11D)))));
			this.textBox3.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox3.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox3.Value = "SSN";
			// 
			// textBox4
			// 
			this.textBox4.CanGrow = false;
			this.textBox4.Format = "{0:d}";
			this.textBox4.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(2.100078821182251D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))));
			this.textBox4.Name = "textBox4";
			this.textBox4.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1.0998424291610718D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.28999999165534973D))))));
			this.textBox4.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox4.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Solid;
			this.textBox4.Style.BorderWidth.Bottom = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(0.699999988079071D)))));
			this.textBox4.Style.Color = System.Drawing.Color.Black;
			this.textBox4.Style.Font.Bold = true;
			this.textBox4.Style.Font.Name = "Calibri";
			this.textBox4.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(11D)))));
			this.textBox4.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox4.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox4.Value = "Chart #";
			// 
			// pageHeaderSection1
			// 
			this.pageHeaderSection1.Height = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.19999997317790985D)))));
			this.pageHeaderSection1.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.textBox7,
            this.textBox6});
			this.pageHeaderSection1.Name = "pageHeaderSection1";
			this.pageHeaderSection1.Style.BorderColor.Default = System.Drawing.Color.Gray;
			this.pageHeaderSection1.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Solid;
			this.pageHeaderSection1.Style.BorderWidth.Bottom = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(0.699999988079071D)))));
			// 
			// textBox7
			// 
			this.textBox7.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1.3000000715255737D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))));
			this.textBox7.Name = "textBox7";
			this.textBox7.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(3.1999216079711914D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.19999997317790985D))))));
			this.textBox7.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox7.Style.Color = System.Drawing.Color.Black;
			this.textBox7.Style.Font.Bold = true;
			this.textBox7.Style.Font.Name = "Calibri";
			this.textBox7.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(11D)))));
			this.textBox7.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Center;
			this.textBox7.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox7.Value = "= Parameters.rpReportName.Value";
			// 
			// textBox6
			// 
			this.textBox6.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(4.699881076812744D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(3.933906555175781E-05D))))));
			this.textBox6.Name = "textBox6";
			this.textBox6.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1.8000001907348633D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.1999605894088745D))))));
			this.textBox6.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox6.Style.Color = System.Drawing.Color.Gray;
			this.textBox6.Style.Font.Bold = false;
			this.textBox6.Style.Font.Name = "Calibri";
			this.textBox6.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.textBox6.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Right;
			this.textBox6.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox6.Value = "= \'Page \' + PageNumber";
			// 
			// detail
			// 
			this.detail.Height = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1.9000000953674316D)))));
			this.detail.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.table1,
            this.tbTotalCount,
            this.tbTotalCount1});
			this.detail.Name = "detail";
			this.detail.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Solid;
			this.detail.Style.BorderWidth.Default = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(1D)))));
			// 
			// table1
			// 
			this.table1.Body.Columns.Add(new Telerik.Reporting.TableBodyColumn(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(6.5D)))))));
			this.table1.Body.Rows.Add(new Telerik.Reporting.TableBodyRow(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.8870862126350403D)))))));
			this.table1.Body.SetCellContent(0, 0, this.panel3);
			tableGroup1.ReportItem = this.panel2;
			this.table1.ColumnGroups.Add(tableGroup1);
			this.table1.ColumnHeadersPrintOnEveryPage = true;
			this.table1.DataSource = this.YoungPatientsDS;
			this.table1.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.panel3,
            this.panel2});
			this.table1.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.19999997317790985D))))));
			this.table1.Name = "table1";
			tableGroup2.Groupings.Add(new Telerik.Reporting.Grouping(null));
			tableGroup2.Name = "DetailGroup";
			this.table1.RowGroups.Add(tableGroup2);
			this.table1.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(6.5D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1.2000001668930054D))))));
			this.table1.ItemDataBound += new System.EventHandler(this.table1_ItemDataBound);
			// 
			// panel3
			// 
			this.panel3.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.textBox72,
            this.textBox12,
            this.textBox15,
            this.textBox106,
            this.textBox8,
            this.textBox16,
            this.textBox9,
            this.tbInsurance,
            this.subReport1});
			this.panel3.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))));
			this.panel3.Name = "panel3";
			this.panel3.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(6.5D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.8870862126350403D))))));
			this.panel3.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Solid;
			this.panel3.Style.BorderWidth.Bottom = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(0.5D)))));
			this.panel3.Style.Font.Name = "Microsoft Sans Serif";
			this.panel3.StyleName = "";
			// 
			// textBox72
			// 
			this.textBox72.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(3.941853719879873E-05D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.1000000610947609D))))));
			this.textBox72.Name = "textBox72";
			this.textBox72.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(2.0999605655670166D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.20000000298023224D))))));
			this.textBox72.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox72.Style.Color = System.Drawing.Color.Black;
			this.textBox72.Style.Font.Bold = false;
			this.textBox72.Style.Font.Name = "Calibri";
			this.textBox72.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.textBox72.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox72.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox72.Value = "= Fields.Name";
			// 
			// textBox12
			// 
			this.textBox12.Format = "{0:d}";
			this.textBox12.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(2.100078821182251D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.09996064752340317D))))));
			this.textBox12.Name = "textBox12";
			this.textBox12.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1.0899213552474976D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.20000000298023224D))))));
			this.textBox12.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Dotted;
			this.textBox12.Style.Color = System.Drawing.Color.Black;
			this.textBox12.Style.Font.Name = "Calibri";
			this.textBox12.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.textBox12.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox12.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox12.Value = "=Fields.CHART_NO";
			// 
			// textBox15
			// 
			this.textBox15.CanGrow = false;
			this.textBox15.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(3.200000047683716D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.09996064752340317D))))));
			this.textBox15.Name = "textBox15";
			this.textBox15.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1.2000000476837158D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.20000000298023224D))))));
			this.textBox15.Style.BorderColor.Right = System.Drawing.Color.WhiteSmoke;
			this.textBox15.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Dotted;
			this.textBox15.Style.BorderStyle.Right = Telerik.Reporting.Drawing.BorderType.Dotted;
			this.textBox15.Style.BorderWidth.Default = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(0D)));
			this.textBox15.Style.BorderWidth.Right = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(0D)));
			this.textBox15.Style.Color = System.Drawing.Color.Black;
			this.textBox15.Style.Font.Name = "Calibri";
			this.textBox15.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.textBox15.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox15.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox15.Value = "= Fields.ADDRESS_RESIDENCE_PHONE";
			// 
			// textBox106
			// 
			this.textBox106.CanGrow = false;
			this.textBox106.Format = "{0:d}";
			this.textBox106.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(4.400000095367432D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.09996064752340317D))))));
			this.textBox106.Name = "textBox106";
			this.textBox106.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.20000000298023224D))))));
			this.textBox106.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox106.Style.Color = System.Drawing.Color.Black;
			this.textBox106.Style.Font.Bold = false;
			this.textBox106.Style.Font.Name = "Calibri";
			this.textBox106.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.textBox106.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox106.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox106.Value = "= Fields.DATE_OF_BIRTH";
			// 
			// textBox8
			// 
			this.textBox8.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(5.400000095367432D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.09996064752340317D))))));
			this.textBox8.Name = "textBox8";
			this.textBox8.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1.100000023841858D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.20000000298023224D))))));
			this.textBox8.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox8.Style.Color = System.Drawing.Color.Black;
			this.textBox8.Style.Font.Bold = false;
			this.textBox8.Style.Font.Name = "Calibri";
			this.textBox8.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.textBox8.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox8.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox8.Value = "= Fields.PRINTABLE_SSN";
			// 
			// textBox16
			// 
			this.textBox16.CanGrow = false;
			this.textBox16.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(3.941853719879873E-05D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.3000001907348633D))))));
			this.textBox16.Name = "textBox16";
			this.textBox16.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(3.190000057220459D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.15000000596046448D))))));
			this.textBox16.Style.BorderColor.Right = System.Drawing.Color.WhiteSmoke;
			this.textBox16.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Dotted;
			this.textBox16.Style.BorderStyle.Right = Telerik.Reporting.Drawing.BorderType.Dotted;
			this.textBox16.Style.BorderWidth.Default = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(0D)));
			this.textBox16.Style.BorderWidth.Right = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(0D)));
			this.textBox16.Style.Color = System.Drawing.Color.Black;
			this.textBox16.Style.Font.Name = "Calibri";
			this.textBox16.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.textBox16.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox16.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox16.Value = "= Fields.ADDRESS_STREET_LINE1 ";
			// 
			// textBox9
			// 
			this.textBox9.CanGrow = false;
			this.textBox9.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.41999998688697815D))))));
			this.textBox9.Name = "textBox9";
			this.textBox9.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(3.190000057220459D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.15000000596046448D))))));
			this.textBox9.Style.BorderColor.Right = System.Drawing.Color.WhiteSmoke;
			this.textBox9.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Dotted;
			this.textBox9.Style.BorderStyle.Right = Telerik.Reporting.Drawing.BorderType.Dotted;
			this.textBox9.Style.BorderWidth.Default = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(0D)));
			this.textBox9.Style.BorderWidth.Right = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(0D)));
			this.textBox9.Style.Color = System.Drawing.Color.Black;
			this.textBox9.Style.Font.Name = "Calibri";
			this.textBox9.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.textBox9.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox9.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox9.Value = "=  Fields.ADDRESS_CITY+ \'  \'+ Fields.STATE + \'  \' + Fields.ADDRESS_ZIP_CODE";
			// 
			// tbInsurance
			// 
			this.tbInsurance.Format = "{0:d}";
			this.tbInsurance.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(2.200000047683716D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.5504763722419739D))))));
			this.tbInsurance.Name = "tbInsurance";
			this.tbInsurance.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.6900002360343933D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.20000000298023224D))))));
			this.tbInsurance.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Dotted;
			this.tbInsurance.Style.Color = System.Drawing.Color.Black;
			this.tbInsurance.Style.Font.Name = "Calibri";
			this.tbInsurance.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.tbInsurance.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Right;
			this.tbInsurance.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.tbInsurance.Value = "INSURANCE:";
			// 
			// tbTotalCount
			// 
			this.tbTotalCount.Docking = Telerik.Reporting.DockingStyle.Bottom;
			this.tbTotalCount.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1.7000000476837158D))))));
			this.tbTotalCount.Name = "tbTotalCount";
			this.tbTotalCount.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(6.5D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.20000000298023224D))))));
			this.tbTotalCount.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.tbTotalCount.Style.Color = System.Drawing.Color.Black;
			this.tbTotalCount.Style.Font.Bold = false;
			this.tbTotalCount.Style.Font.Name = "Calibri";
			this.tbTotalCount.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.tbTotalCount.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Center;
			this.tbTotalCount.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.tbTotalCount.Value = "";
			// 
			// tbTotalCount1
			// 
			this.tbTotalCount1.Docking = Telerik.Reporting.DockingStyle.Bottom;
			this.tbTotalCount1.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1.5000001192092896D))))));
			this.tbTotalCount1.Name = "tbTotalCount1";
			this.tbTotalCount1.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(6.5D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.20000000298023224D))))));
			this.tbTotalCount1.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.tbTotalCount1.Style.Color = System.Drawing.Color.Black;
			this.tbTotalCount1.Style.Font.Bold = false;
			this.tbTotalCount1.Style.Font.Name = "Calibri";
			this.tbTotalCount1.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.tbTotalCount1.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Center;
			this.tbTotalCount1.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.tbTotalCount1.Value = "";
			// 
			// pageFooterSection1
			// 
			this.pageFooterSection1.Height = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.20007900893688202D)))));
			this.pageFooterSection1.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.textBox11,
            this.textBox13,
            this.textBox14,
            this.textBox17});
			this.pageFooterSection1.Name = "pageFooterSection1";
			this.pageFooterSection1.Style.BorderColor.Default = System.Drawing.Color.Gray;
			this.pageFooterSection1.Style.BorderStyle.Bottom = Telerik.Reporting.Drawing.BorderType.Dotted;
			this.pageFooterSection1.Style.BorderStyle.Top = Telerik.Reporting.Drawing.BorderType.Solid;
			this.pageFooterSection1.Style.BorderWidth.Top = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(0.699999988079071D)))));
			// 
			// textBox11
			// 
			this.textBox11.Format = "{0:d}";
			this.textBox11.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(5.60007905960083D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))));
			this.textBox11.Name = "textBox11";
			this.textBox11.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.8978376388549805D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.20000016689300537D))))));
			this.textBox11.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox11.Style.Color = System.Drawing.Color.Gray;
			this.textBox11.Style.Font.Bold = false;
			this.textBox11.Style.Font.Name = "Calibri";
			this.textBox11.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.textBox11.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox11.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox11.Value = "= Now()";
			// 
			// textBox13
			// 
			this.textBox13.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(2.3999998569488525D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(7.883707439759746E-05D))))));
			this.textBox13.Name = "textBox13";
			this.textBox13.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(2.099921464920044D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.20000016689300537D))))));
			this.textBox13.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox13.Style.Color = System.Drawing.Color.Gray;
			this.textBox13.Style.Font.Bold = false;
			this.textBox13.Style.Font.Name = "Calibri";
			this.textBox13.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.textBox13.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Center;
			this.textBox13.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox13.Value = "= Brinotec.Modules.PatientProfile.Reports.ProfileUserFunctions.FacilityName(Para" +
    "meters.rpFacilityId.Value)";
			// 
			// textBox14
			// 
			this.textBox14.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D))))));
			this.textBox14.Name = "textBox14";
			this.textBox14.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(2.399921178817749D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.20000016689300537D))))));
			this.textBox14.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox14.Style.Color = System.Drawing.Color.Gray;
			this.textBox14.Style.Font.Bold = false;
			this.textBox14.Style.Font.Name = "Calibri";
			this.textBox14.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.textBox14.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Left;
			this.textBox14.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox14.Value = "=\'Generated By \'+ Brinotec.Modules.PatientProfile.Reports.ProfileUserFunctions.Lo" +
    "ggedInUserName(Parameters.rpUserId.Value)";
			// 
			// textBox17
			// 
			this.textBox17.Format = "{0}";
			this.textBox17.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(4.500000476837158D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(7.883707439759746E-05D))))));
			this.textBox17.Name = "textBox17";
			this.textBox17.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1.100000023841858D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.20000016689300537D))))));
			this.textBox17.Style.BackgroundColor = System.Drawing.Color.Empty;
			this.textBox17.Style.Color = System.Drawing.Color.Gray;
			this.textBox17.Style.Font.Bold = false;
			this.textBox17.Style.Font.Name = "Calibri";
			this.textBox17.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			this.textBox17.Style.TextAlign = Telerik.Reporting.Drawing.HorizontalAlign.Right;
			this.textBox17.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			this.textBox17.Value = "= \'Generated On, \'";
			// 
			// subReport1
			// 
			this.subReport1.Location = new Telerik.Reporting.Drawing.PointU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(2.990079164505005D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.5504763722419739D))))));
			this.subReport1.Name = "subReport1";
			this.subReport1.Parameters.Add(new Telerik.Reporting.Parameter("patientId", "= Fields.ROWID"));
			this.subReport1.Parameters.Add(new Telerik.Reporting.Parameter("rvellaToType", "= Brinotec.Modules.PatientProfile.Reports.YNGReport.ArrayToString(Paramete" +
        "rs.rvellaToType.Value)"));
			this.subReport1.Parameters.Add(new Telerik.Reporting.Parameter("rpCoverageType", "= Brinotec.Modules.PatientProfile.Reports.YNGReport.ArrayToString(Paramete" +
        "rs.rvellaToType.Value)"));
			this.subReport1.ReportSource = this.resourceReport1;
			this.subReport1.Size = new Telerik.Reporting.Drawing.SizeU(((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(3.5078375339508057D))))), ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.2000001221895218D))))));
			this.subReport1.Style.Padding.Bottom = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0D)))));
			// 
			// resourceReport1
			// 
			this.resourceReport1.Name = "ResourseReport";
			// 
			// YoungPatientsDS
			// 
			this.YoungPatientsDS.DataMember = "GetYoungPatients";
			this.YoungPatientsDS.DataSource = typeof(Brinotec.Modules.PatientProfile.Reports.YNGReport);
			this.YoungPatientsDS.Name = "YoungPatientsDS";
			this.YoungPatientsDS.Parameters.AddRange(new Telerik.Reporting.ObjectDataSourceParameter[] {
            new Telerik.Reporting.ObjectDataSourceParameter("resourceId", typeof(string), "=Parameters.rpReportType.Value"),
            new Telerik.Reporting.ObjectDataSourceParameter("resourceType", typeof(string), "= Brinotec.Modules.PatientProfile.Reports.YNGReport.ArrayToString(Paramete" +
                    "rs.rvellaToType.Value)"),
            new Telerik.Reporting.ObjectDataSourceParameter("patientStatus", typeof(string), "=Parameters.rpPatients.Value"),
            new Telerik.Reporting.ObjectDataSourceParameter("facilityId", typeof(string), "=Parameters.rpFacilityId.Value")});
			// 
			// ReportPatientTypeDS
			// 
			this.ReportPatientTypeDS.DataMember = "ReportPatientType";
			this.ReportPatientTypeDS.DataSource = typeof(Brinotec.Modules.PatientProfile.Reports.YNGReport);
			this.ReportPatientTypeDS.Name = "ReportPatientTypeDS";
			// 
			// ReportPatientStatusDS
			// 
			this.ReportPatientStatusDS.DataMember = "ReportPatientStatus";
			this.ReportPatientStatusDS.DataSource = typeof(Brinotec.Modules.PatientProfile.Reports.YNGReport);
			this.ReportPatientStatusDS.Name = "ReportPatientStatusDS";
			// 
			// ReportTypesDS
			// 
			this.ReportTypesDS.DataMember = "ReportTypes";
			this.ReportTypesDS.DataSource = typeof(Brinotec.Modules.PatientProfile.Reports.YNGReport);
			this.ReportTypesDS.Name = "objectDataSource1";
			// 
			// YNGReport
			// 
			this.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.pageHeaderSection1,
            this.detail,
            this.pageFooterSection1});
			this.PageSettings.Landscape = false;
			this.PageSettings.Margins.Bottom = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.30000001192092896D)))));
			this.PageSettings.Margins.Left = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1D)))));
			this.PageSettings.Margins.Right = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(1D)))));
			this.PageSettings.Margins.Top = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(0.30000001192092896D)))));
			this.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.Letter;
			reportParameter1.AvailableValues.DataSource = this.ReportPatientTypeDS;
			reportParameter1.AvailableValues.ValueMember = "= Fields.Item";
			reportParameter1.Name = "rpReportType";
			reportParameter1.Text = "Report Type";
			reportParameter1.Visible = true;
			reportParameter2.Name = "rpReportName";
			reportParameter2.Value = "Report Name";
			reportParameter3.AvailableValues.DataSource = this.ReportPatientStatusDS;
			reportParameter3.AvailableValues.ValueMember = "= Fields.Item";
			reportParameter3.Name = "rpPatients";
			reportParameter3.Text = "Patients Status";
			reportParameter3.Value = "Active";
			reportParameter3.Visible = true;
			reportParameter4.Name = "rpFacilityId";
			reportParameter4.Value = "7247";
			reportParameter5.AvailableValues.DataSource = this.ReportTypesDS;
			reportParameter5.AvailableValues.ValueMember = "= Fields.Item";
			reportParameter5.MultiValue = true;
			reportParameter5.Name = "rvellaToType";
			reportParameter5.Text = "Resource Type";
			reportParameter5.Visible = true;
			reportParameter6.Name = "rpUserId";
			reportParameter6.Value = "1";
			this.ReportParameters.Add(reportParameter1);
			this.ReportParameters.Add(reportParameter2);
			this.ReportParameters.Add(reportParameter3);
			this.ReportParameters.Add(reportParameter4);
			this.ReportParameters.Add(reportParameter5);
			this.ReportParameters.Add(reportParameter6);
			this.Style.BackgroundColor = System.Drawing.Color.White;
			styleRule4.Selectors.AddRange(new Telerik.Reporting.Drawing.ISelector[] {
            new Telerik.Reporting.Drawing.StyleSelector(typeof(Telerik.Reporting.Table), "Apex.TableNormal")});
			styleRule4.Style.BackgroundColor = System.Drawing.Color.White;
			styleRule4.Style.BorderColor.Default = System.Drawing.Color.Black;
			styleRule4.Style.BorderStyle.Default = Telerik.Reporting.Drawing.BorderType.Solid;
			styleRule4.Style.BorderWidth.Default = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Pixel(1D)));
			styleRule4.Style.Color = System.Drawing.Color.Black;
			styleRule4.Style.Font.Name = "Book Antiqua";
			styleRule4.Style.Font.Size = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Point(((double)(8D)))));
			descendantSelector3.Selectors.AddRange(new Telerik.Reporting.Drawing.ISelector[] {
            new Telerik.Reporting.Drawing.TypeSelector(typeof(Telerik.Reporting.Table)),
            new Telerik.Reporting.Drawing.StyleSelector(typeof(Telerik.Reporting.ReportItem), "Apex.TableHeader")});
			styleRule5.Selectors.AddRange(new Telerik.Reporting.Drawing.ISelector[] {
            descendantSelector3});
			styleRule5.Style.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(103)))), ((int)(((byte)(109)))));
			styleRule5.Style.BorderColor.Default = System.Drawing.Color.Black;
			styleRule5.Style.BorderStyle.Default = Telerik.Reporting.Drawing.BorderType.Solid;
			styleRule5.Style.BorderWidth.Default = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Pixel(1D)));
			styleRule5.Style.Color = System.Drawing.Color.White;
			styleRule5.Style.VerticalAlign = Telerik.Reporting.Drawing.VerticalAlign.Middle;
			descendantSelector4.Selectors.AddRange(new Telerik.Reporting.Drawing.ISelector[] {
            new Telerik.Reporting.Drawing.TypeSelector(typeof(Telerik.Reporting.Table)),
            new Telerik.Reporting.Drawing.StyleSelector(typeof(Telerik.Reporting.ReportItem), "Apex.TableBody")});
			styleRule6.Selectors.AddRange(new Telerik.Reporting.Drawing.ISelector[] {
            descendantSelector4});
			styleRule6.Style.BorderColor.Default = System.Drawing.Color.Black;
			styleRule6.Style.BorderStyle.Default = Telerik.Reporting.Drawing.BorderType.Solid;
			styleRule6.Style.BorderWidth.Default = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Pixel(1D)));
			this.StyleSheet.AddRange(new Telerik.Reporting.Drawing.StyleRule[] {
            styleRule4,
            styleRule5,
            styleRule6});
			this.Width = ((Telerik.Reporting.Drawing.Unit)(Telerik.Reporting.Drawing.Unit.Inch(((double)(6.5D)))));
			this.ItemDataBinding += new System.EventHandler(this.YNGReport_ItemDataBinding);
			this.ItemDataBound += new System.EventHandler(this.YNGReport_ItemDataBound);
			((System.ComponentModel.ISupportInitialize)(this.resourceReport1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
