/*
 * Builds a Telerik report that lists a facility's patients with their chart number and
 * demographics, and in insured mode also their insurers and eligibility rows still in effect. Four
 * lookup data sources read the static list properties to fill the parameter choices. The main data
 * source passes the parameter values to GetInsuranceEnrollees, with the multi-select resource list
 * first flattened by ArrayToString1. That method assembles the SQL as text and returns a
 * CacheDataAdapter that has the facility id bound. The report then groups the rows by NAME and
 * then by INSURER_NAME.
 */
namespace Brinotec.Modules.PatientProfile.Reports {
    using System;
    using System.Collections.Generic;
    using Telerik.Reporting;
    using Telerik.Reporting.Drawing;
    using Brinotec.Modules.PatientProfile.Reports;
    using Brinotec.Modules.PatientInsurance.Reports;
    using Brinotec.Infrastructure.Core;
    using InterSystems.Data.CacheClient;


    /// <summary>
    /// Summary description for InsuranceEnrollmentReport.
    /// </summary>
    public class InsuranceEnrollmentReport : Telerik.Reporting.Report
    {
        /// <summary>
        /// Main data source of the report. InitializeComponent gives it five named parameters, and
        /// these must match GetInsuranceEnrollees's parameter names for the call to bind.
        /// </summary>
        private Telerik.Reporting.ObjectDataSource InsuranceEnrolleesDS;
        private Telerik.Reporting.GroupHeaderSection nAMEGroupHeader;
        private Telerik.Reporting.GroupFooterSection nAMEGroupFooter;
        /// <summary>
        /// Outer grouping on Fields.NAME. Its header holds the demographic text boxes and its
        /// footer is hidden, so each name prints one demographic block.
        /// </summary>
        private Telerik.Reporting.Group nAMEGroup;
        /// <summary>
        /// Holds the title, the page number and the column-heading strip in panel2.
        /// </summary>
        private Telerik.Reporting.PageHeaderSection pageHeader;
        /// <summary>
        /// Shows the generating user, the facility name from rpFacilityId and the current date.
        /// </summary>
        private Telerik.Reporting.PageFooterSection pageFooter;
        /// <summary>
        /// Prints one line per row with START_DATE, COVERAGE and END_DATE. In uninsured mode these
        /// columns are all '' and print blank.
        /// </summary>
        private Telerik.Reporting.DetailSection detail;
        /// <summary>
        /// Inner grouping on INSURER_NAME. In uninsured mode every row carries '' there, so each
        /// patient gets a single blank insurer header.
        /// </summary>
        private Telerik.Reporting.Group group1;
        private Telerik.Reporting.GroupFooterSection groupFooterSection1;
        private Telerik.Reporting.GroupHeaderSection groupHeaderSection1;
        private Telerik.Reporting.TextBox textBox9;
        private Telerik.Reporting.TextBox textBox16;
        private Telerik.Reporting.TextBox textBox8;
        private Telerik.Reporting.TextBox textBox106;
        private Telerik.Reporting.TextBox textBox15;
        private Telerik.Reporting.TextBox textBox12;
        private Telerik.Reporting.TextBox textBox72;
        private Telerik.Reporting.TextBox textBox3;
        private Telerik.Reporting.TextBox textBox4;
        private Telerik.Reporting.TextBox textBox5;
        private Telerik.Reporting.TextBox textBox2;
        private Telerik.Reporting.TextBox textBox1;
        private Telerik.Reporting.TextBox textBox6;
        private Telerik.Reporting.TextBox textBox17;
        private Telerik.Reporting.TextBox textBox14;
        private Telerik.Reporting.TextBox textBox13;
        private Telerik.Reporting.TextBox textBox11;
        private Telerik.Reporting.TextBox textBox7;
        private Telerik.Reporting.TextBox textBox10;
        /// <summary>
        /// Supplies the age choices from ReportPatientType. The three data sources below work the
        /// same way for the status, resource and insurance-type lists.
        /// </summary>
        private Telerik.Reporting.ObjectDataSource ReportTypeDS;
        private Telerik.Reporting.ObjectDataSource ResourceTypeDS;
        private Telerik.Reporting.ObjectDataSource PatientStatusDS;
        /// <summary>
        /// Strip of column headings under the title. Its boxes sit at the same x offsets as the
        /// name-header columns.
        /// </summary>
        private Telerik.Reporting.Panel panel2;
        private Telerik.Reporting.TextBox textBox18;
        private Telerik.Reporting.TextBox textBox19;
        private Telerik.Reporting.TextBox textBox20;
        private Telerik.Reporting.TextBox textBox21;
        private Telerik.Reporting.TextBox textBox22;
        private Telerik.Reporting.ObjectDataSource InsuranceTypeDS;

        public InsuranceEnrollmentReport()
        {
            //
            // Required for telerik Reporting designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Builds the query behind the report. insuranceType chooses between patients with no
        /// alternate resource row and patients with a current eligibility row of the chosen kinds.
        /// Age and status filters are added the same way in both branches, and facilityId is the
        /// only bound parameter, so the single "?" must stay last.
        /// </summary>
        public static System.Data.IDataAdapter GetInsuranceEnrollees(String reportType, String resourceType, String patientStatus, String facilityId, string insuranceType)
        {
            // Date cutoffs are written into this text as yyyy-MM-dd literals taken from the server
            // clock, so only the facility id travels as a parameter.
            System.Text.StringBuilder commandText = new System.Text.StringBuilder();
           
            // Contains is used here, so any value holding this phrase takes the uninsured branch.
            // Every other value, including a null-free empty string, builds the insured query.
            if (insuranceType.Contains("Patients Without Insurance"))
            {
                // Blank insurance columns keep the column set matching the insured query, so the
                // shared report layout binds in both modes.
                commandText.Append("select DISTINCT  pdv.ROWID, '' rowid,pdv.NAME,pdv.PRINTABLE_SSN,pdv.DATE_OF_BIRTH,pdv.ADDRESS_STREET_LINE1,pdv.ADDRESS_CITY,	pdv.ADDRESS_ZIP_CODE,pdv.ADDRESS_RESIDENCE_PHONE, st.ABBREVIATION as STATE,hrn.HEALTH_RECORD_NO_ as CHART_NO  ");
                commandText.Append(",'' as POLICY_NUMBER,'' as SUBSCRIBER,'' as TYPE ,'' as INSURER_NAME, ");
                commandText.Append("'' as PARENT_ID,'' as START_DATE,'' as COVERAGE,'' as END_DATE");
                // The left outer join to State keeps patients who have no state. The inner join to
                // the health record table drops patients who have no row there.
                commandText.Append(" from BMW_BSF_VW.AG_PATIENT_DEMOGRAPHICS_VIEW as pdv left outer join BMW.State as st ");
                commandText.Append(" on pdv.ADDRESS_STATE_ID=st.IEN inner join BMW.health_record_no__9000001c9000001_41 hrn");
                commandText.Append(" on pdv.ROWID=hrn.patient");
                // Starting with 1=1 lets every optional filter below begin with "and".
                commandText.Append(" WHERE 1=1 ");
                // Patients with any alternate resource row are dropped here, whatever its dates,
                // so an expired policy still removes a patient from this list.
                commandText.Append(" and ( pdv.ROWID not in (select patient from BMW_BSF_VW.AG_ALTERNATE_RESOURCE_VIEW)  )");
                // These are exact string comparisons, so "All Patients" or any other value adds no
                // age filter.
                if (reportType == "Patients 18 and Under")
                {
                    // Born after the date 19 years ago means 18 or under today. For example, on
                    // 2024-06-01 the cutoff is 2005-06-01, and a patient born on that date turns
                    // 19 that day and is excluded because the comparison is strict.
                    commandText.Append("  and pdv.DATE_OF_BIRTH > '" + DateTime.Now.AddYears(-19).ToString("yyyy-MM-dd") + "'");
                }
                if (reportType == "Patients 65 and Older")
                {
                    // Born before the date 65 years ago. On 2024-06-01 the cutoff is 1959-06-01,
                    // so a patient born on 1959-06-01 turns 65 that day but is left out because
                    // the comparison is strict.
                    commandText.Append("   and pdv.DATE_OF_BIRTH < '" + DateTime.Now.AddYears(-65).ToString("yyyy-MM-dd") + "'");
                }
                if (patientStatus == "Active")
                {
                    // Active is taken to mean the health record carries no status. "All" adds no
                    // filter.
                    commandText.Append(" and hrn.record_status is null ");
                }
                // This tests the view's DATE_OF_DEATH and does not look at the health record
                // status.
                if (patientStatus == "Deceased")
                {
                    commandText.Append(" and pdv.DATE_OF_DEATH is not null");
                }
                commandText.Append(" and hrn.HEALTH_RECORD_FAC = ? ORDER BY pdv.ROWID");
            }
            else
            {
                // An empty selection means every resource type, so the full ReportTypes list is
                // joined and the Contains tests below all match.
                if (String.IsNullOrEmpty(resourceType))
                {
                    resourceType = ProfileUserFunctions.ArrayToString1(ReportTypes);
                }

                commandText.Append("select DISTINCT  pdv.ROWID, pdv.NAME,pdv.PRINTABLE_SSN,pdv.DATE_OF_BIRTH,pdv.ADDRESS_STREET_LINE1,pdv.ADDRESS_CITY,	pdv.ADDRESS_ZIP_CODE,pdv.ADDRESS_RESIDENCE_PHONE, st.ABBREVIATION as STATE,hrn.HEALTH_RECORD_NO_ as CHART_NO  ");
                commandText.Append(",ar.POLICY_NUMBER,ar.SUBSCRIBER,ar.TYPE ,ar.INSURER_NAME, ");
                commandText.Append("re.PARENT_ID,re.START_DATE,re.COVERAGE,re.END_DATE ");
                commandText.Append("from BMW_BSF_VW.AG_PATIENT_DEMOGRAPHICS_VIEW as pdv left outer join BMW.State as st on pdv.ADDRESS_STATE_ID=st.IEN inner join BMW.health_record_no__9000001c9000001_41 hrn on pdv.ROWID=hrn.patient   ");
                // Both inner joins mean only patients with an alternate resource row and a linked
                // eligibility row appear. There is one output row per eligibility row, and
                // DISTINCT merges only rows that are fully identical.
                commandText.Append("inner join BMW_BSF_VW.AG_ALTERNATE_RESOURCE_VIEW ar on pdv.ROWID=ar.PATIENT   ");
                commandText.Append("INNER JOIN BMW_BSF_VW.AG_RESOURCE_ELIGIBILITY_VIEW re on ar.ROWID=re.PARENT_ID WHERE 1=1 ");
                // Only eligibility still in effect is kept, meaning no end date or an end date of
                // today or later.
                commandText.Append(" AND (re.END_DATE is NULL OR re.END_DATE >= '"+DateTime.Today.ToString("yyyy-MM-dd")+"') ");
                // Opens the outer group that ORs together each chosen resource kind. It is closed
                // after the Private branch.
                commandText.Append(" and ( ");
                // Matching uses Contains on the joined string, so "Medicare" is true whenever any
                // Medicare part was picked. The part tests then narrow the coverage letters inside
                // that group.
                if (resourceType.Contains("Medicare"))
                {
                    // Medicare and Medicaid are read from text inside ar.rowid; railroad and
                    // private coverage from ar.TYPE, as a single letter in the rowid would also
                    // match rows of another kind.
                    commandText.Append(" ( ar.rowid LIKE '%MC%'  ");
                    commandText.Append(" and ( ");
                    if (resourceType.Contains("Medicare Part A"))
                    {
                        // For example, choosing Medicare Part A and Part D yields ( ar.rowid LIKE
                        // '%MC%' and ( re.COVERAGE ='A' OR re.COVERAGE = 'D' ) ) OR.
                        commandText.Append(" re.COVERAGE ='A' OR ");
                    }
                    if (resourceType.Contains("Medicare Part B"))
                    {
                        commandText.Append(" re.COVERAGE = 'B' OR ");
                    }
                    if (resourceType.Contains("Medicare Part D"))
                    {
                        commandText.Append("  re.COVERAGE = 'D' OR ");
                    }
                    // When none of the parts above matched, the text ends in "and ( " and the last
                    // three characters hold "( " plus a space, so nothing is removed and an empty
                    // "( )" group is left in the query. Otherwise the trailing "OR " leaves "OR"
                    // at Length-3, and removing two characters keeps one space before the closing
                    // bracket.
                    if (commandText.ToString().Substring((commandText.Length - 3), 2) == "OR")
                    {
                        commandText.Remove((commandText.Length - 3), 2);
                    }
                    commandText.Append(" ) ");
                    // This closing ends in "OR " on purpose, so the next branch or the final strip
                    // can handle it like any other branch.
                    commandText.Append(" ) OR ");
                }
                if (resourceType.Contains("Railroad"))
                {
                    // The railroad kind is matched on the exact TYPE text 'RAIL ROAD', with its
                    // space. It then gets the same coverage-letter subgroup as Medicare.
                    commandText.Append(" ( ar.TYPE = 'RAIL ROAD'  ");
                    commandText.Append(" and ( ");
                    if (resourceType.Contains("Railroad Part A"))
                    {
                        commandText.Append(" re.COVERAGE ='A' OR ");
                    }
                    if (resourceType.Contains("Railroad Part B"))
                    {
                        commandText.Append(" re.COVERAGE = 'B' OR ");
                    }
                    if (resourceType.Contains("Railroad Part D"))
                    {
                        commandText.Append("  re.COVERAGE = 'D' OR ");
                    }
                    // Same trailing-OR strip as in the Medicare subgroup.
                    if (commandText.ToString().Substring((commandText.Length - 3), 2) == "OR")
                    {
                        commandText.Remove((commandText.Length - 3), 2);
                    }
                    commandText.Append(" ) ");
                    commandText.Append(" ) OR ");
                }
                if (resourceType.Contains("Medicaid"))
                {
                    // Medicaid has no part subgroup, so an MD row is kept whatever its coverage
                    // letter.
                    commandText.Append(" ar.rowid LIKE '%MD%' OR ");
                }
                if (resourceType.Contains("Private"))
                {
                    // Private is matched on TYPE alone and also has no coverage-letter filter.
                    commandText.Append("  ar.TYPE = 'PRIVATE' OR ");
                }
                // Strips the final "OR" left by the last appended branch so the outer group closes
                // cleanly. Each branch ends with "OR " for this reason, and any new branch must
                // end the same way or this check will cut the wrong characters.
                if (commandText.ToString().Substring((commandText.Length - 3), 2) == "OR")
                {
                    commandText.Remove((commandText.Length - 3), 2);
                }
                commandText.Append(" ) ");
                // These age and status filters copy the uninsured branch word for word, so a
                // change to one branch must be made in the other as well.
                if (reportType == "Patients 18 and Under")
                {
                    commandText.Append("  and pdv.DATE_OF_BIRTH > '" + DateTime.Now.AddYears(-19).ToString("yyyy-MM-dd") + "'");
                }
                if (reportType == "Patients 65 and Older")
                {
                    commandText.Append("   and pdv.DATE_OF_BIRTH < '" + DateTime.Now.AddYears(-65).ToString("yyyy-MM-dd") + "'");
                }
                if(patientStatus=="Active")
                {
                    commandText.Append(" and hrn.record_status is null ");
                }
                if (patientStatus == "Deceased")
                { 
                    commandText.Append(" and pdv.DATE_OF_DEATH is not null");
                }
                // Ordering by ROWID then Type gives a stable order before the report groups by
                // NAME and INSURER_NAME.
                commandText.Append(" and hrn.HEALTH_RECORD_FAC = ? ORDER BY pdv.ROWID,ar.Type");

            }

            // The adapter is returned from inside the using block, so the unit of work is disposed
            // before the report fills from the adapter. The fill therefore relies on the session
            // connection still being usable after disposal.
            using (var ctx = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                // The command is tied to the connection from StartSession. The adapter runs the
                // query only when the report fills it.
                var conn = ctx.StartSession();
                CacheCommand command = new CacheCommand(commandText.ToString(), conn);
                CacheParameter facilityParameter = new CacheParameter();
                // The text holds one positional ? marker and this is the only parameter added, so
                // it supplies that marker.
                facilityParameter.ParameterName = "facilityId";
                // A null facility id is sent as DBNull, so the "= ?" test matches no rows rather
                // than failing.
                facilityParameter.Value = (object)facilityId ?? DBNull.Value;
                command.Parameters.Add(facilityParameter);
                return new CacheDataAdapter(command);
            }
            
        }

        /// <summary>
        /// The entries are compared exactly in GetInsuranceEnrollees. "All Patients" matches
        /// neither age check and so applies no age filter. A new list is built on each read.
        /// </summary>
        public static List<string> ReportPatientType
        {
            get
            {
                return new List<string>
                {
                     "All Patients",
                    "Patients 18 and Under",
                    "Patients 65 and Older"
                    
                };
            }
        }

        /// <summary>
        /// "All" matches neither status check and adds no filter. The report parameter defaults to
        /// "Active", which keeps only health records with a null record_status.
        /// </summary>
        public static List<string> ReportPatientStatus
        {
            get
            {
                return new List<string>
                {
                     "All",
                    "Active",
                    "Deceased"
                    
                };
            }
        }

        /// <summary>
        /// These strings are matched by substring in GetInsuranceEnrollees, so renaming any entry
        /// changes which SQL branch is built.
        /// </summary>
        public static string[] ReportTypes
        {
            // A fresh array is built on each read, so a caller that changes the returned array
            // affects no later read. The ResourceType parameter defaults to all of these entries
            // through AllValues.
            get
            {
                return new String[]
                {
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
        /// The report's formatting rules compare against "Patients With Insurance" word for word,
        /// so changing this text breaks the double-border rule on the insurer header.
        /// </summary>
        public static List<string> ReportInsuranceType
        {
            get
            {
                return new List<string>
                {
                     "Patients Without Insurance",
                    "Patients With Insurance"
                    
                };
            }
        }

        /// <summary>
        /// Creates the parameter lookups, sections, groups, text boxes and style rules between
        /// BeginInit and EndInit. The lookup sources are set up before the parameters that point at
        /// them. Group order in Groups makes nAMEGroup the outer group and group1 the inner one.
        /// Text box values are expressions on the query's column names, so renaming a SQL alias
        /// breaks the matching box. The page is Letter portrait with 1-inch side margins, which
        /// leaves the 6.5-inch report width.
        /// </summary>
        private void InitializeComponent()
        {
            Telerik.Reporting.Drawing.FormattingRule formattingRule1 = new Telerik.Reporting.Drawing.FormattingRule();
            Telerik.Reporting.Drawing.FormattingRule formattingRule2 = new Telerik.Reporting.Drawing.FormattingRule();
            Telerik.Reporting.Drawing.FormattingRule formattingRule3 = new Telerik.Reporting.Drawing.FormattingRule();
            Telerik.Reporting.ReportParameter reportParameter1 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter2 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter3 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter4 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter5 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter6 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter7 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.Drawing.StyleRule styleRule1 = new Telerik.Reporting.Drawing.StyleRule();
            Telerik.Reporting.Drawing.StyleRule styleRule2 = new Telerik.Reporting.Drawing.StyleRule();
            Telerik.Reporting.Drawing.StyleRule styleRule3 = new Telerik.Reporting.Drawing.StyleRule();
            Telerik.Reporting.Drawing.StyleRule styleRule4 = new Telerik.Reporting.Drawing.StyleRule();
            ReportTypeDS = new Telerik.Reporting.ObjectDataSource();
            ResourceTypeDS = new Telerik.Reporting.ObjectDataSource();
            PatientStatusDS = new Telerik.Reporting.ObjectDataSource();
            InsuranceTypeDS = new Telerik.Reporting.ObjectDataSource();
            nAMEGroupHeader = new Telerik.Reporting.GroupHeaderSection();
            textBox9 = new Telerik.Reporting.TextBox();
            textBox16 = new Telerik.Reporting.TextBox();
            textBox8 = new Telerik.Reporting.TextBox();
            textBox106 = new Telerik.Reporting.TextBox();
            textBox15 = new Telerik.Reporting.TextBox();
            textBox12 = new Telerik.Reporting.TextBox();
            textBox72 = new Telerik.Reporting.TextBox();
            nAMEGroupFooter = new Telerik.Reporting.GroupFooterSection();
            nAMEGroup = new Telerik.Reporting.Group();
            pageHeader = new Telerik.Reporting.PageHeaderSection();
            textBox7 = new Telerik.Reporting.TextBox();
            textBox10 = new Telerik.Reporting.TextBox();
            panel2 = new Telerik.Reporting.Panel();
            textBox18 = new Telerik.Reporting.TextBox();
            textBox19 = new Telerik.Reporting.TextBox();
            textBox20 = new Telerik.Reporting.TextBox();
            textBox21 = new Telerik.Reporting.TextBox();
            textBox22 = new Telerik.Reporting.TextBox();
            pageFooter = new Telerik.Reporting.PageFooterSection();
            textBox17 = new Telerik.Reporting.TextBox();
            textBox14 = new Telerik.Reporting.TextBox();
            textBox13 = new Telerik.Reporting.TextBox();
            textBox11 = new Telerik.Reporting.TextBox();
            detail = new Telerik.Reporting.DetailSection();
            textBox2 = new Telerik.Reporting.TextBox();
            textBox1 = new Telerik.Reporting.TextBox();
            textBox6 = new Telerik.Reporting.TextBox();
            group1 = new Telerik.Reporting.Group();
            groupFooterSection1 = new Telerik.Reporting.GroupFooterSection();
            groupHeaderSection1 = new Telerik.Reporting.GroupHeaderSection();
            textBox3 = new Telerik.Reporting.TextBox();
            textBox4 = new Telerik.Reporting.TextBox();
            textBox5 = new Telerik.Reporting.TextBox();
            InsuranceEnrolleesDS = new Telerik.Reporting.ObjectDataSource();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // ReportTypeDS
            // 
            ReportTypeDS.DataMember = "ReportPatientType";
            ReportTypeDS.DataSource = typeof(InsuranceEnrollmentReport);
            ReportTypeDS.Name = "ReportTypeDS";
            // 
            // ResourceTypeDS
            // 
            ResourceTypeDS.DataMember = "ReportTypes";
            ResourceTypeDS.DataSource = typeof(InsuranceEnrollmentReport);
            ResourceTypeDS.Name = "ResourceTypeDS";
            // 
            // PatientStatusDS
            // 
            PatientStatusDS.DataMember = "ReportPatientStatus";
            PatientStatusDS.DataSource = typeof(InsuranceEnrollmentReport);
            PatientStatusDS.Name = "PatientStatusDS";
            // 
            // InsuranceTypeDS
            // 
            InsuranceTypeDS.DataMember = "ReportInsuranceType";
            InsuranceTypeDS.DataSource = typeof(InsuranceEnrollmentReport);
            InsuranceTypeDS.Name = "InsuranceTypeDS";
            // 
            // nAMEGroupHeader
            // 
            nAMEGroupHeader.Height = Unit.Inch(0.5105152130126953D);
            nAMEGroupHeader.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            textBox9,
            textBox16,
            textBox8,
            textBox106,
            textBox15,
            textBox12,
            textBox72});
            nAMEGroupHeader.Name = "nAMEGroupHeader";
            nAMEGroupHeader.Style.BorderStyle.Top = BorderType.Double;
            nAMEGroupHeader.Style.BorderWidth.Top = Unit.Point(0.699999988079071D);
            // 
            // textBox9
            // 
            textBox9.CanGrow = false;
            textBox9.Location = new PointU(Unit.Inch(0D), Unit.Inch(0.3604758679866791D));
            textBox9.Name = "textBox9";
            textBox9.Size = new SizeU(Unit.Inch(3.190000057220459D), Unit.Inch(0.15000000596046448D));
            textBox9.Style.BorderColor.Right = System.Drawing.Color.WhiteSmoke;
            textBox9.Style.BorderStyle.Bottom = BorderType.Solid;
            textBox9.Style.BorderStyle.Right = BorderType.Solid;
            textBox9.Style.BorderWidth.Default = Unit.Point(0D);
            textBox9.Style.BorderWidth.Right = Unit.Point(0D);
            textBox9.Style.Color = System.Drawing.Color.Black;
            textBox9.Style.Font.Name = "Calibri";
            textBox9.Style.Font.Size = Unit.Point(8D);
            textBox9.Style.TextAlign = HorizontalAlign.Left;
            textBox9.Style.VerticalAlign = VerticalAlign.Middle;
            textBox9.Value = "=  Fields.ADDRESS_CITY+ '  '+ Fields.STATE + '  ' + Fields.ADDRESS_ZIP_CODE";
            // 
            // textBox16
            // 
            textBox16.CanGrow = false;
            textBox16.Location = new PointU(Unit.Inch(0D), Unit.Inch(0.21039707958698273D));
            textBox16.Name = "textBox16";
            textBox16.Size = new SizeU(Unit.Inch(3.190000057220459D), Unit.Inch(0.15000000596046448D));
            textBox16.Style.BorderColor.Right = System.Drawing.Color.WhiteSmoke;
            textBox16.Style.BorderStyle.Bottom = BorderType.Solid;
            textBox16.Style.BorderStyle.Right = BorderType.Solid;
            textBox16.Style.BorderWidth.Default = Unit.Point(0D);
            textBox16.Style.BorderWidth.Right = Unit.Point(0D);
            textBox16.Style.Color = System.Drawing.Color.Black;
            textBox16.Style.Font.Name = "Calibri";
            textBox16.Style.Font.Size = Unit.Point(8D);
            textBox16.Style.TextAlign = HorizontalAlign.Left;
            textBox16.Style.VerticalAlign = VerticalAlign.Middle;
            textBox16.Value = "= Fields.ADDRESS_STREET_LINE1 ";
            // 
            // textBox8
            // 
            textBox8.Location = new PointU(Unit.Inch(5.39019775390625D), Unit.Inch(0.010318279266357422D));
            textBox8.Name = "textBox8";
            textBox8.Size = new SizeU(Unit.Inch(1.100000023841858D), Unit.Inch(0.20000000298023224D));
            textBox8.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox8.Style.Color = System.Drawing.Color.Black;
            textBox8.Style.Font.Bold = false;
            textBox8.Style.Font.Name = "Calibri";
            textBox8.Style.Font.Size = Unit.Point(8D);
            textBox8.Style.TextAlign = HorizontalAlign.Left;
            textBox8.Style.VerticalAlign = VerticalAlign.Middle;
            textBox8.Value = "= Fields.PRINTABLE_SSN";
            // 
            // textBox106
            // 
            textBox106.CanGrow = false;
            textBox106.Format = "{0:d}";
            textBox106.Location = new PointU(Unit.Inch(4.390118598937988D), Unit.Inch(0.010318279266357422D));
            textBox106.Name = "textBox106";
            textBox106.Size = new SizeU(Unit.Inch(1D), Unit.Inch(0.20000000298023224D));
            textBox106.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox106.Style.Color = System.Drawing.Color.Black;
            textBox106.Style.Font.Bold = false;
            textBox106.Style.Font.Name = "Calibri";
            textBox106.Style.Font.Size = Unit.Point(8D);
            textBox106.Style.TextAlign = HorizontalAlign.Left;
            textBox106.Style.VerticalAlign = VerticalAlign.Middle;
            textBox106.Value = "= Fields.DATE_OF_BIRTH";
            // 
            // textBox15
            // 
            textBox15.CanGrow = false;
            textBox15.Location = new PointU(Unit.Inch(3.19003963470459D), Unit.Inch(0.010318279266357422D));
            textBox15.Name = "textBox15";
            textBox15.Size = new SizeU(Unit.Inch(1.2000000476837158D), Unit.Inch(0.20000000298023224D));
            textBox15.Style.BorderColor.Right = System.Drawing.Color.WhiteSmoke;
            textBox15.Style.BorderStyle.Bottom = BorderType.Solid;
            textBox15.Style.BorderStyle.Right = BorderType.Solid;
            textBox15.Style.BorderWidth.Default = Unit.Point(0D);
            textBox15.Style.BorderWidth.Right = Unit.Point(0D);
            textBox15.Style.Color = System.Drawing.Color.Black;
            textBox15.Style.Font.Name = "Calibri";
            textBox15.Style.Font.Size = Unit.Point(8D);
            textBox15.Style.TextAlign = HorizontalAlign.Left;
            textBox15.Style.VerticalAlign = VerticalAlign.Middle;
            textBox15.Value = "= Fields.ADDRESS_RESIDENCE_PHONE";
            // 
            // textBox12
            // 
            textBox12.Format = "{0:d}";
            textBox12.Location = new PointU(Unit.Inch(2.100039482116699D), Unit.Inch(0.010318279266357422D));
            textBox12.Name = "textBox12";
            textBox12.Size = new SizeU(Unit.Inch(1.0899213552474976D), Unit.Inch(0.20000000298023224D));
            textBox12.Style.BorderStyle.Bottom = BorderType.Solid;
            textBox12.Style.Color = System.Drawing.Color.Black;
            textBox12.Style.Font.Name = "Calibri";
            textBox12.Style.Font.Size = Unit.Point(8D);
            textBox12.Style.TextAlign = HorizontalAlign.Left;
            textBox12.Style.VerticalAlign = VerticalAlign.Middle;
            textBox12.Value = "=Fields.CHART_NO";
            // 
            // textBox72
            // 
            textBox72.Location = new PointU(Unit.Inch(0D), Unit.Inch(0.010318279266357422D));
            textBox72.Name = "textBox72";
            textBox72.Size = new SizeU(Unit.Inch(2.0999605655670166D), Unit.Inch(0.20000000298023224D));
            textBox72.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox72.Style.Color = System.Drawing.Color.Black;
            textBox72.Style.Font.Bold = false;
            textBox72.Style.Font.Name = "Calibri";
            textBox72.Style.Font.Size = Unit.Point(8D);
            textBox72.Style.TextAlign = HorizontalAlign.Left;
            textBox72.Style.VerticalAlign = VerticalAlign.Middle;
            textBox72.Value = "= Fields.Name";
            // 
            // nAMEGroupFooter
            // 
            nAMEGroupFooter.Height = Unit.Inch(0.0520833320915699D);
            nAMEGroupFooter.Name = "nAMEGroupFooter";
            nAMEGroupFooter.Style.Visible = false;
            // 
            // nAMEGroup
            // 
            nAMEGroup.GroupFooter = nAMEGroupFooter;
            nAMEGroup.GroupHeader = nAMEGroupHeader;
            nAMEGroup.Groupings.AddRange(new Telerik.Reporting.Grouping[] {
            new Telerik.Reporting.Grouping("=Fields.NAME")});
            nAMEGroup.Name = "nAMEGroup";
            // 
            // pageHeader
            // 
            pageHeader.Height = Unit.Inch(0.6499999761581421D);
            pageHeader.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            textBox7,
            textBox10,
            panel2});
            pageHeader.Name = "pageHeader";
            pageHeader.Style.BorderColor.Bottom = System.Drawing.Color.Gray;
            pageHeader.Style.BorderStyle.Bottom = BorderType.Solid;
            pageHeader.Style.BorderWidth.Bottom = Unit.Point(0.699999988079071D);
            // 
            // textBox7
            // 
            textBox7.Location = new PointU(Unit.Inch(5.702004909515381D), Unit.Inch(3.9378803194267675E-05D));
            textBox7.Name = "textBox7";
            textBox7.Size = new SizeU(Unit.Inch(0.7964868545532227D), Unit.Inch(0.1999605894088745D));
            textBox7.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox7.Style.BorderColor.Bottom = System.Drawing.Color.Gray;
            textBox7.Style.BorderStyle.Bottom = BorderType.Double;
            textBox7.Style.BorderWidth.Bottom = Unit.Point(0.699999988079071D);
            textBox7.Style.Color = System.Drawing.Color.Gray;
            textBox7.Style.Font.Bold = false;
            textBox7.Style.Font.Name = "Calibri";
            textBox7.Style.Font.Size = Unit.Point(8D);
            textBox7.Style.TextAlign = HorizontalAlign.Right;
            textBox7.Style.VerticalAlign = VerticalAlign.Middle;
            textBox7.Value = "= 'Page ' + PageNumber";
            // 
            // textBox10
            // 
            textBox10.Location = new PointU(Unit.Inch(3.941853719879873E-05D), Unit.Inch(3.9378803194267675E-05D));
            textBox10.Name = "textBox10";
            textBox10.Size = new SizeU(Unit.Inch(5.6998820304870605D), Unit.Inch(0.19999997317790985D));
            textBox10.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox10.Style.BorderColor.Bottom = System.Drawing.Color.Gray;
            textBox10.Style.BorderStyle.Bottom = BorderType.Double;
            textBox10.Style.BorderWidth.Bottom = Unit.Point(0.699999988079071D);
            textBox10.Style.Color = System.Drawing.Color.Black;
            textBox10.Style.Font.Bold = true;
            textBox10.Style.Font.Name = "Calibri";
            textBox10.Style.Font.Size = Unit.Point(11D);
            textBox10.Style.TextAlign = HorizontalAlign.Center;
            textBox10.Style.VerticalAlign = VerticalAlign.Middle;
            textBox10.Value = "Insurance Enrollment Report";
            // 
            // panel2
            // 
            panel2.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            textBox18,
            textBox19,
            textBox20,
            textBox21,
            textBox22});
            panel2.Location = new PointU(Unit.Inch(0D), Unit.Inch(0.33704686164855957D));
            panel2.Name = "panel2";
            panel2.Size = new SizeU(Unit.Inch(6.5D), Unit.Inch(0.3129138648509979D));
            panel2.Style.BackgroundColor = System.Drawing.Color.Transparent;
            panel2.Style.BorderStyle.Bottom = BorderType.Solid;
            panel2.Style.BorderWidth.Bottom = Unit.Point(0.699999988079071D);
            panel2.Style.Font.Name = "Calibri";
            panel2.Style.Font.Size = Unit.Point(11D);
            panel2.Style.TextAlign = HorizontalAlign.Left;
            // 
            // textBox18
            // 
            textBox18.CanGrow = false;
            textBox18.Format = "{0:d}";
            textBox18.Location = new PointU(Unit.Inch(4.400000095367432D), Unit.Inch(0D));
            textBox18.Name = "textBox18";
            textBox18.Size = new SizeU(Unit.Inch(0.9999997019767761D), Unit.Inch(0.28999999165534973D));
            textBox18.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox18.Style.BorderStyle.Bottom = BorderType.Double;
            textBox18.Style.BorderWidth.Bottom = Unit.Point(0.699999988079071D);
            textBox18.Style.Color = System.Drawing.Color.Black;
            textBox18.Style.Font.Bold = true;
            textBox18.Style.Font.Name = "Calibri";
            textBox18.Style.Font.Size = Unit.Point(11D);
            textBox18.Style.TextAlign = HorizontalAlign.Left;
            textBox18.Style.VerticalAlign = VerticalAlign.Middle;
            textBox18.Value = "Date Of Birth";
            // 
            // textBox19
            // 
            textBox19.Location = new PointU(Unit.Inch(3.941853719879873E-05D), Unit.Inch(0D));
            textBox19.Name = "textBox19";
            textBox19.Size = new SizeU(Unit.Inch(2.099921226501465D), Unit.Inch(0.28999999165534973D));
            textBox19.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox19.Style.BorderStyle.Bottom = BorderType.Double;
            textBox19.Style.BorderWidth.Bottom = Unit.Point(0.699999988079071D);
            textBox19.Style.Color = System.Drawing.Color.Black;
            textBox19.Style.Font.Bold = true;
            textBox19.Style.Font.Name = "Calibri";
            textBox19.Style.Font.Size = Unit.Point(11D);
            textBox19.Style.TextAlign = HorizontalAlign.Left;
            textBox19.Style.VerticalAlign = VerticalAlign.Middle;
            textBox19.Value = "Name";
            // 
            // textBox20
            // 
            textBox20.CanGrow = false;
            textBox20.Format = "{0:d}";
            textBox20.Location = new PointU(Unit.Inch(3.200000047683716D), Unit.Inch(0D));
            textBox20.Name = "textBox20";
            textBox20.Size = new SizeU(Unit.Inch(1.2000001668930054D), Unit.Inch(0.28999999165534973D));
            textBox20.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox20.Style.BorderStyle.Bottom = BorderType.Double;
            textBox20.Style.BorderWidth.Bottom = Unit.Point(0.699999988079071D);
            textBox20.Style.Color = System.Drawing.Color.Black;
            textBox20.Style.Font.Bold = true;
            textBox20.Style.Font.Name = "Calibri";
            textBox20.Style.Font.Size = Unit.Point(11D);
            textBox20.Style.TextAlign = HorizontalAlign.Left;
            textBox20.Style.VerticalAlign = VerticalAlign.Middle;
            textBox20.Value = "Home Phone";
            // 
            // textBox21
            // 
            textBox21.Location = new PointU(Unit.Inch(5.400000095367432D), Unit.Inch(0D));
            textBox21.Name = "textBox21";
            textBox21.Size = new SizeU(Unit.Inch(1.0998817682266235D), Unit.Inch(0.28999999165534973D));
            textBox21.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox21.Style.BorderStyle.Bottom = BorderType.Double;
            textBox21.Style.BorderWidth.Bottom = Unit.Point(0.699999988079071D);
            textBox21.Style.Color = System.Drawing.Color.Black;
            textBox21.Style.Font.Bold = true;
            textBox21.Style.Font.Name = "Calibri";
            textBox21.Style.Font.Size = Unit.Point(11D);
            textBox21.Style.TextAlign = HorizontalAlign.Left;
            textBox21.Style.VerticalAlign = VerticalAlign.Middle;
            textBox21.Value = "SSN";
            // 
            // textBox22
            // 
            textBox22.CanGrow = false;
            textBox22.Format = "{0:d}";
            textBox22.Location = new PointU(Unit.Inch(2.100078821182251D), Unit.Inch(0D));
            textBox22.Name = "textBox22";
            textBox22.Size = new SizeU(Unit.Inch(1.0998424291610718D), Unit.Inch(0.28999999165534973D));
            textBox22.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox22.Style.BorderStyle.Bottom = BorderType.Double;
            textBox22.Style.BorderWidth.Bottom = Unit.Point(0.699999988079071D);
            textBox22.Style.Color = System.Drawing.Color.Black;
            textBox22.Style.Font.Bold = true;
            textBox22.Style.Font.Name = "Calibri";
            textBox22.Style.Font.Size = Unit.Point(11D);
            textBox22.Style.TextAlign = HorizontalAlign.Left;
            textBox22.Style.VerticalAlign = VerticalAlign.Middle;
            textBox22.Value = "Chart #";
            // 
            // pageFooter
            // 
            pageFooter.Height = Unit.Inch(0.2000395804643631D);
            pageFooter.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            textBox17,
            textBox14,
            textBox13,
            textBox11});
            pageFooter.Name = "pageFooter";
            pageFooter.Style.BorderColor.Top = System.Drawing.Color.Gray;
            pageFooter.Style.BorderStyle.Top = BorderType.Double;
            pageFooter.Style.BorderWidth.Top = Unit.Point(0.699999988079071D);
            // 
            // textBox17
            // 
            textBox17.Format = "{0}";
            textBox17.Location = new PointU(Unit.Inch(4.492241859436035D), Unit.Inch(3.941853719879873E-05D));
            textBox17.Name = "textBox17";
            textBox17.Size = new SizeU(Unit.Inch(1.100000023841858D), Unit.Inch(0.20000016689300537D));
            textBox17.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox17.Style.Color = System.Drawing.Color.Gray;
            textBox17.Style.Font.Bold = false;
            textBox17.Style.Font.Name = "Calibri";
            textBox17.Style.Font.Size = Unit.Point(8D);
            textBox17.Style.TextAlign = HorizontalAlign.Right;
            textBox17.Style.VerticalAlign = VerticalAlign.Middle;
            textBox17.Value = "= ' Generated On '";
            // 
            // textBox14
            // 
            textBox14.Location = new PointU(Unit.Inch(0D), Unit.Inch(3.941853719879873E-05D));
            textBox14.Name = "textBox14";
            textBox14.Size = new SizeU(Unit.Inch(2.399921178817749D), Unit.Inch(0.20000016689300537D));
            textBox14.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox14.Style.Color = System.Drawing.Color.Gray;
            textBox14.Style.Font.Bold = false;
            textBox14.Style.Font.Name = "Calibri";
            textBox14.Style.Font.Size = Unit.Point(8D);
            textBox14.Style.TextAlign = HorizontalAlign.Left;
            textBox14.Style.VerticalAlign = VerticalAlign.Middle;
            textBox14.Value = "='Generated By '+ Brinotec.Modules.PatientProfile.Reports.ProfileUserFunctions.LoggedInUserName(Parameters.rpUserId.Value)";
            // 
            // textBox13
            // 
            textBox13.Location = new PointU(Unit.Inch(2.3999998569488525D), Unit.Inch(3.941853719879873E-05D));
            textBox13.Name = "textBox13";
            textBox13.Size = new SizeU(Unit.Inch(2.0921630859375D), Unit.Inch(0.20000016689300537D));
            textBox13.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox13.Style.Color = System.Drawing.Color.Gray;
            textBox13.Style.Font.Bold = false;
            textBox13.Style.Font.Name = "Calibri";
            textBox13.Style.Font.Size = Unit.Point(8D);
            textBox13.Style.TextAlign = HorizontalAlign.Center;
            textBox13.Style.VerticalAlign = VerticalAlign.Middle;
            textBox13.Value = "= Brinotec.Modules.PatientProfile.Reports.ProfileUserFunctions.FacilityName(Parameters.rpFacilityId.Value)";
            // 
            // textBox11
            // 
            textBox11.Format = "{0:d}";
            textBox11.Location = new PointU(Unit.Inch(5.592320919036865D), Unit.Inch(3.941853719879873E-05D));
            textBox11.Name = "textBox11";
            textBox11.Size = new SizeU(Unit.Inch(0.8978376388549805D), Unit.Inch(0.20000016689300537D));
            textBox11.Style.BackgroundColor = System.Drawing.Color.Empty;
            textBox11.Style.Color = System.Drawing.Color.Gray;
            textBox11.Style.Font.Bold = false;
            textBox11.Style.Font.Name = "Calibri";
            textBox11.Style.Font.Size = Unit.Point(8D);
            textBox11.Style.TextAlign = HorizontalAlign.Left;
            textBox11.Style.VerticalAlign = VerticalAlign.Middle;
            textBox11.Value = "= Now()";
            // 
            // detail
            // 
            detail.Height = Unit.Inch(0.20000000298023224D);
            detail.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            textBox2,
            textBox1,
            textBox6});
            detail.Name = "detail";
            // 
            // textBox2
            // 
            textBox2.CanGrow = false;
            textBox2.Format = "{0:d}";
            textBox2.Location = new PointU(Unit.Inch(5.702004909515381D), Unit.Inch(0D));
            textBox2.Name = "textBox2";
            textBox2.Size = new SizeU(Unit.Inch(0.788153350353241D), Unit.Inch(0.20000000298023224D));
            textBox2.Style.BorderColor.Right = System.Drawing.Color.WhiteSmoke;
            textBox2.Style.BorderStyle.Bottom = BorderType.Solid;
            textBox2.Style.BorderStyle.Right = BorderType.Solid;
            textBox2.Style.BorderWidth.Default = Unit.Point(0D);
            textBox2.Style.BorderWidth.Right = Unit.Point(0D);
            textBox2.Style.Color = System.Drawing.Color.Black;
            textBox2.Style.Font.Name = "Calibri";
            textBox2.Style.Font.Size = Unit.Point(8D);
            textBox2.Style.TextAlign = HorizontalAlign.Left;
            textBox2.Style.VerticalAlign = VerticalAlign.Middle;
            textBox2.Value = "= Fields.END_DATE";
            // 
            // textBox1
            // 
            textBox1.CanGrow = false;
            textBox1.Format = "{0:d}";
            textBox1.Location = new PointU(Unit.Inch(3.1082546710968018D), Unit.Inch(0D));
            textBox1.Name = "textBox1";
            textBox1.Size = new SizeU(Unit.Inch(0.7999606132507324D), Unit.Inch(0.20000000298023224D));
            textBox1.Style.BorderColor.Right = System.Drawing.Color.WhiteSmoke;
            textBox1.Style.BorderStyle.Bottom = BorderType.Solid;
            textBox1.Style.BorderStyle.Right = BorderType.Solid;
            textBox1.Style.BorderWidth.Default = Unit.Point(0D);
            textBox1.Style.BorderWidth.Right = Unit.Point(0D);
            textBox1.Style.Color = System.Drawing.Color.Black;
            textBox1.Style.Font.Name = "Calibri";
            textBox1.Style.Font.Size = Unit.Point(8D);
            textBox1.Style.TextAlign = HorizontalAlign.Left;
            textBox1.Style.VerticalAlign = VerticalAlign.Middle;
            textBox1.Value = "= Fields.START_DATE";
            // 
            // textBox6
            // 
            textBox6.CanGrow = false;
            textBox6.Location = new PointU(Unit.Inch(3.9082939624786377D), Unit.Inch(0D));
            textBox6.Name = "textBox6";
            textBox6.Size = new SizeU(Unit.Inch(1.791627287864685D), Unit.Inch(0.20000000298023224D));
            textBox6.Style.BorderColor.Right = System.Drawing.Color.WhiteSmoke;
            textBox6.Style.BorderStyle.Bottom = BorderType.Solid;
            textBox6.Style.BorderStyle.Right = BorderType.Solid;
            textBox6.Style.BorderWidth.Default = Unit.Point(0D);
            textBox6.Style.BorderWidth.Right = Unit.Point(0D);
            textBox6.Style.Color = System.Drawing.Color.Black;
            textBox6.Style.Font.Name = "Calibri";
            textBox6.Style.Font.Size = Unit.Point(8D);
            textBox6.Style.TextAlign = HorizontalAlign.Left;
            textBox6.Style.VerticalAlign = VerticalAlign.Middle;
            textBox6.Value = "= Fields.COVERAGE";
            // 
            // group1
            // 
            group1.GroupFooter = groupFooterSection1;
            group1.GroupHeader = groupHeaderSection1;
            group1.Groupings.AddRange(new Telerik.Reporting.Grouping[] {
            new Telerik.Reporting.Grouping("=Fields.INSURER_NAME")});
            group1.Name = "group1";
            // 
            // groupFooterSection1
            // 
            groupFooterSection1.Height = Unit.Inch(0.0520833320915699D);
            groupFooterSection1.Name = "groupFooterSection1";
            groupFooterSection1.Style.Visible = false;
            // 
            // groupHeaderSection1
            // 
            groupHeaderSection1.Height = Unit.Inch(0.20000000298023224D);
            groupHeaderSection1.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            textBox3,
            textBox4,
            textBox5});
            groupHeaderSection1.Name = "groupHeaderSection1";
            // 
            // textBox3
            // 
            textBox3.CanGrow = false;
            formattingRule1.Filters.AddRange(new Telerik.Reporting.Filter[] {
            new Telerik.Reporting.Filter("=Parameters.InsuranceType.Value", Telerik.Reporting.FilterOperator.Equal, "Patients With Insurance")});
            formattingRule1.Style.BorderStyle.Bottom = BorderType.Double;
            textBox3.ConditionalFormatting.AddRange(new Telerik.Reporting.Drawing.FormattingRule[] {
            formattingRule1});
            textBox3.Location = new PointU(Unit.Inch(5.702083587646484D), Unit.Inch(0D));
            textBox3.Name = "textBox3";
            textBox3.Size = new SizeU(Unit.Inch(0.7880741953849792D), Unit.Inch(0.20000000298023224D));
            textBox3.Style.BorderColor.Right = System.Drawing.Color.Black;
            textBox3.Style.BorderStyle.Bottom = BorderType.Solid;
            textBox3.Style.BorderStyle.Right = BorderType.Solid;
            textBox3.Style.BorderWidth.Bottom = Unit.Point(0.699999988079071D);
            textBox3.Style.BorderWidth.Default = Unit.Point(0D);
            textBox3.Style.BorderWidth.Right = Unit.Point(0D);
            textBox3.Style.Color = System.Drawing.Color.Black;
            textBox3.Style.Font.Name = "Calibri";
            textBox3.Style.Font.Size = Unit.Point(8D);
            textBox3.Style.TextAlign = HorizontalAlign.Left;
            textBox3.Style.VerticalAlign = VerticalAlign.Middle;
            textBox3.Value = "= Fields.POLICY_NUMBER";
            // 
            // textBox4
            // 
            textBox4.CanGrow = false;
            formattingRule2.Filters.AddRange(new Telerik.Reporting.Filter[] {
            new Telerik.Reporting.Filter("=Parameters.InsuranceType.Value", Telerik.Reporting.FilterOperator.Equal, "Patients With Insurance")});
            formattingRule2.Style.BorderStyle.Bottom = BorderType.Double;
            textBox4.ConditionalFormatting.AddRange(new Telerik.Reporting.Drawing.FormattingRule[] {
            formattingRule2});
            textBox4.Location = new PointU(Unit.Inch(3.099961042404175D), Unit.Inch(0D));
            textBox4.Name = "textBox4";
            textBox4.Size = new SizeU(Unit.Inch(0.8082544207572937D), Unit.Inch(0.20000000298023224D));
            textBox4.Style.BorderColor.Right = System.Drawing.Color.Black;
            textBox4.Style.BorderStyle.Bottom = BorderType.Solid;
            textBox4.Style.BorderStyle.Right = BorderType.Solid;
            textBox4.Style.BorderWidth.Bottom = Unit.Point(0.699999988079071D);
            textBox4.Style.BorderWidth.Default = Unit.Point(0D);
            textBox4.Style.BorderWidth.Right = Unit.Point(0D);
            textBox4.Style.Color = System.Drawing.Color.Black;
            textBox4.Style.Font.Name = "Calibri";
            textBox4.Style.Font.Size = Unit.Point(8D);
            textBox4.Style.TextAlign = HorizontalAlign.Left;
            textBox4.Style.VerticalAlign = VerticalAlign.Middle;
            textBox4.Value = "= Fields.TYPE";
            // 
            // textBox5
            // 
            textBox5.CanGrow = false;
            formattingRule3.Filters.AddRange(new Telerik.Reporting.Filter[] {
            new Telerik.Reporting.Filter("=Parameters.InsuranceType.Value", Telerik.Reporting.FilterOperator.Equal, "Patients With Insurance")});
            formattingRule3.Style.BorderStyle.Bottom = BorderType.Double;
            textBox5.ConditionalFormatting.AddRange(new Telerik.Reporting.Drawing.FormattingRule[] {
            formattingRule3});
            textBox5.Location = new PointU(Unit.Inch(3.9082939624786377D), Unit.Inch(0D));
            textBox5.Name = "textBox5";
            textBox5.Size = new SizeU(Unit.Inch(1.791627287864685D), Unit.Inch(0.20000000298023224D));
            textBox5.Style.BorderColor.Right = System.Drawing.Color.Black;
            textBox5.Style.BorderStyle.Bottom = BorderType.Solid;
            textBox5.Style.BorderStyle.Right = BorderType.Solid;
            textBox5.Style.BorderWidth.Bottom = Unit.Point(0.699999988079071D);
            textBox5.Style.BorderWidth.Default = Unit.Point(0D);
            textBox5.Style.BorderWidth.Right = Unit.Point(0D);
            textBox5.Style.Color = System.Drawing.Color.Black;
            textBox5.Style.Font.Name = "Calibri";
            textBox5.Style.Font.Size = Unit.Point(8D);
            textBox5.Style.TextAlign = HorizontalAlign.Left;
            textBox5.Style.VerticalAlign = VerticalAlign.Middle;
            textBox5.Value = "= Fields.INSURER_NAME";
            // 
            // InsuranceEnrolleesDS
            // 
            InsuranceEnrolleesDS.DataMember = "GetInsuranceEnrollees";
            InsuranceEnrolleesDS.DataSource = typeof(InsuranceEnrollmentReport);
            InsuranceEnrolleesDS.Name = "InsuranceEnrolleesDS";
            InsuranceEnrolleesDS.Parameters.AddRange(new Telerik.Reporting.ObjectDataSourceParameter[] {
            new Telerik.Reporting.ObjectDataSourceParameter("reportType", typeof(string), "=Parameters.ReportType.Value"),
            new Telerik.Reporting.ObjectDataSourceParameter("resourceType", typeof(string), "= Brinotec.Modules.PatientProfile.Reports.ProfileUserFunctions.ArrayToString1(Parameters.ResourceType.Value)"),
            new Telerik.Reporting.ObjectDataSourceParameter("patientStatus", typeof(string), "=Parameters.PatientStatus.Value"),
            new Telerik.Reporting.ObjectDataSourceParameter("facilityId", typeof(string), "=Parameters.rpFacilityId.Value"),
            new Telerik.Reporting.ObjectDataSourceParameter("insuranceType", typeof(string), "=Parameters.InsuranceType.Value")});
            // 
            // InsuranceEnrollmentReport
            // 
            this.DataSource = InsuranceEnrolleesDS;
            this.Groups.AddRange(new Telerik.Reporting.Group[] {
            nAMEGroup,
            group1});
            this.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            nAMEGroupHeader,
            nAMEGroupFooter,
            groupHeaderSection1,
            groupFooterSection1,
            pageHeader,
            pageFooter,
            detail});
            this.Name = "InsuranceEnrollmentReport";
            this.PageSettings.Landscape = false;
            this.PageSettings.Margins.Bottom = Unit.Inch(0.30000001192092896D);
            this.PageSettings.Margins.Left = Unit.Inch(1D);
            this.PageSettings.Margins.Right = Unit.Inch(1D);
            this.PageSettings.Margins.Top = Unit.Inch(0.30000001192092896D);
            this.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.Letter;
            reportParameter1.AvailableValues.DataSource = ReportTypeDS;
            reportParameter1.AvailableValues.DisplayMember = "= Fields.Item";
            reportParameter1.AvailableValues.ValueMember = "= Fields.Item";
            reportParameter1.Name = "ReportType";
            reportParameter1.Text = "Patient Age";
            reportParameter1.Visible = true;
            reportParameter2.AvailableValues.DataSource = ResourceTypeDS;
            reportParameter2.AvailableValues.DisplayMember = "= Fields.Item";
            reportParameter2.AvailableValues.ValueMember = "= Fields.Item";
            reportParameter2.MultiValue = true;
            reportParameter2.Name = "ResourceType";
            reportParameter2.Text = "Resource Type";
            reportParameter2.Value = "= AllValues(Fields.Item)";
            reportParameter2.Visible = true;
            reportParameter3.AvailableValues.DataSource = PatientStatusDS;
            reportParameter3.AvailableValues.DisplayMember = "= Fields.Item";
            reportParameter3.AvailableValues.ValueMember = "= Fields.Item";
            reportParameter3.Name = "PatientStatus";
            reportParameter3.Text = "Patient Status";
            reportParameter3.Value = "Active";
            reportParameter3.Visible = true;
            reportParameter4.Name = "rpFacilityId";
            reportParameter4.Text = "FacilityId";
            reportParameter4.Value = "";
            reportParameter5.Name = "rpUserId";
            reportParameter5.Value = "1";
            reportParameter6.Name = "rpReportName";
            reportParameter6.Value = "Report Name";
            reportParameter7.AvailableValues.DataSource = InsuranceTypeDS;
            reportParameter7.AvailableValues.DisplayMember = "= Fields.Item";
            reportParameter7.AvailableValues.ValueMember = "= Fields.Item";
            reportParameter7.Name = "InsuranceType";
            reportParameter7.Text = "Report Type";
            reportParameter7.Value = "Patients Without Insurance";
            reportParameter7.Visible = true;
            this.ReportParameters.Add(reportParameter1);
            this.ReportParameters.Add(reportParameter2);
            this.ReportParameters.Add(reportParameter3);
            this.ReportParameters.Add(reportParameter4);
            this.ReportParameters.Add(reportParameter5);
            this.ReportParameters.Add(reportParameter6);
            this.ReportParameters.Add(reportParameter7);
            this.Style.BackgroundColor = System.Drawing.Color.White;
            styleRule1.Selectors.AddRange(new Telerik.Reporting.Drawing.ISelector[] {
            new Telerik.Reporting.Drawing.StyleSelector("Title")});
            styleRule1.Style.Color = System.Drawing.Color.Black;
            styleRule1.Style.Font.Bold = true;
            styleRule1.Style.Font.Italic = false;
            styleRule1.Style.Font.Name = "Tahoma";
            styleRule1.Style.Font.Size = Unit.Point(20D);
            styleRule1.Style.Font.Strikeout = false;
            styleRule1.Style.Font.Underline = false;
            styleRule2.Selectors.AddRange(new Telerik.Reporting.Drawing.ISelector[] {
            new Telerik.Reporting.Drawing.StyleSelector("Caption")});
            styleRule2.Style.Color = System.Drawing.Color.Black;
            styleRule2.Style.Font.Name = "Tahoma";
            styleRule2.Style.Font.Size = Unit.Point(11D);
            styleRule2.Style.VerticalAlign = VerticalAlign.Middle;
            styleRule3.Selectors.AddRange(new Telerik.Reporting.Drawing.ISelector[] {
            new Telerik.Reporting.Drawing.StyleSelector("Data")});
            styleRule3.Style.Font.Name = "Tahoma";
            styleRule3.Style.Font.Size = Unit.Point(11D);
            styleRule3.Style.VerticalAlign = VerticalAlign.Middle;
            styleRule4.Selectors.AddRange(new Telerik.Reporting.Drawing.ISelector[] {
            new Telerik.Reporting.Drawing.StyleSelector("PageInfo")});
            styleRule4.Style.Font.Name = "Tahoma";
            styleRule4.Style.Font.Size = Unit.Point(11D);
            styleRule4.Style.VerticalAlign = VerticalAlign.Middle;
            this.StyleSheet.AddRange(new Telerik.Reporting.Drawing.StyleRule[] {
            styleRule1,
            styleRule2,
            styleRule3,
            styleRule4});
            this.Width = Unit.Inch(6.5D);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
