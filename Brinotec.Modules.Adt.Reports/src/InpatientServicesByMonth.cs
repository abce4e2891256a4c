/*
 * Builds the rows behind a monthly inpatient services report, served to the report as IDataAdapter
 * objects that read a Caché database. Each public data method takes a facility id and any date
 * inside the wanted month, and widens that date to the first and last day of its calendar month.
 * It then opens a session for that facility through a report unit of work and builds SQL text for
 * that month. Three methods query the census-date table over a range of IEN values, and one calls
 * a stored procedure with formatted date strings. The methods share no state with each other, so
 * they can be called in any order; the only report state touched is the detail section's
 * visibility, set in the adult-to-mental-health method.
 */
using System;
using System.Data;
using InterSystems.Data.CacheClient;
using ReportsContainerProvider = Brinotec.Modules.Adt.Reports.ReportsContainerProvider;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Util;
using System.Text;
using Telerik.Reporting.Processing;
using Telerik.Reporting;

namespace Brinotec.Modules.Adt.Reports
{
    public partial class InpatientServicesByMonth : Telerik.Reporting.Report
    {
        private Telerik.Reporting.PageHeaderSection pageHeaderSection1;
        private Telerik.Reporting.DetailSection detail;
        private Telerik.Reporting.PageFooterSection pageFooterSection1;
        private Telerik.Reporting.Table tblPartI;
        private Telerik.Reporting.TextBox textBox13;
        private Telerik.Reporting.TextBox textBox14;
        private Telerik.Reporting.TextBox textBox23;
        private Telerik.Reporting.TextBox textBox25;
        private Telerik.Reporting.TextBox textBox26;
        private Telerik.Reporting.TextBox textBox20;
        private Telerik.Reporting.TextBox textBox15;
        private Telerik.Reporting.TextBox textBox1;
        private Telerik.Reporting.TextBox textBox16;
        private Telerik.Reporting.TextBox textBox2;
        private Telerik.Reporting.TextBox textBox29;
        private Telerik.Reporting.TextBox textBox21;
        private Telerik.Reporting.TextBox textBox33;
        private Telerik.Reporting.TextBox textBox37;
        private Telerik.Reporting.TextBox txtPatientD;
        private Telerik.Reporting.ObjectDataSource getPart1ACensusDS;
        private Telerik.Reporting.TextBox textBox57;
        private Telerik.Reporting.TextBox textBox3;
        private Telerik.Reporting.TextBox txtDeaths;
        private Telerik.Reporting.TextBox textBox5;
        private Telerik.Reporting.TextBox textBox6;
        private Telerik.Reporting.TextBox textBox7;
        private Telerik.Reporting.TextBox textBox19;
        private Telerik.Reporting.TextBox textBox8;
        private Telerik.Reporting.TextBox textBox9;
        private Telerik.Reporting.TextBox textBox10;
        private Telerik.Reporting.TextBox textBox11;
        private Telerik.Reporting.TextBox textBox12;
        private Telerik.Reporting.TextBox textBox17;
        private Telerik.Reporting.Table table1;
        private Telerik.Reporting.TextBox textBox18;
        private Telerik.Reporting.TextBox textBox22;
        private Telerik.Reporting.TextBox textBox27;
        private Telerik.Reporting.TextBox textBox28;
        private Telerik.Reporting.TextBox textBox30;
        private Telerik.Reporting.TextBox textBox42;
        private Telerik.Reporting.TextBox textBox43;
        private Telerik.Reporting.TextBox textBox44;
        private Telerik.Reporting.TextBox textBox45;
        private Telerik.Reporting.TextBox textBox46;
        private Telerik.Reporting.TextBox textBox47;
        private Telerik.Reporting.TextBox textBox48;
        private Telerik.Reporting.TextBox textBox49;
        private Telerik.Reporting.TextBox textBox31;
        private Telerik.Reporting.ObjectDataSource getPart1BCensusDS;
        private Telerik.Reporting.TextBox textBox32;
        private Telerik.Reporting.TextBox textBox34;
        private Telerik.Reporting.TextBox textBox35;
        private Telerik.Reporting.ObjectDataSource getPeakAndMinExNewBornDS;
        private Telerik.Reporting.TextBox textBox36;
        private Telerik.Reporting.TextBox textBox38;
        private Telerik.Reporting.Table table2;
        private Telerik.Reporting.TextBox textBox53;
        private Telerik.Reporting.TextBox textBox54;
        private Telerik.Reporting.TextBox textBox40;
        private Telerik.Reporting.TextBox textBox41;
        private Telerik.Reporting.TextBox textBox56;
        private Telerik.Reporting.TextBox textBox63;
        private Telerik.Reporting.TextBox textBox66;
        private Telerik.Reporting.TextBox textBox79;
        private Telerik.Reporting.TextBox textBox51;
        private Telerik.Reporting.TextBox textBox50;
        private Telerik.Reporting.TextBox textBox58;
        private Telerik.Reporting.TextBox textBox61;
        private Telerik.Reporting.TextBox textBox64;
        private Telerik.Reporting.TextBox textBox67;
        private Telerik.Reporting.TextBox textBox70;
        private Telerik.Reporting.TextBox textBox73;
        private Telerik.Reporting.TextBox textBox90;
        private Telerik.Reporting.TextBox textBox94;
        private Telerik.Reporting.TextBox textBox76;
        private Telerik.Reporting.TextBox textBox82;
        private Telerik.Reporting.TextBox textBox85;
        private Telerik.Reporting.TextBox textBox88;
        private Telerik.Reporting.TextBox textBox91;
        private Telerik.Reporting.TextBox textBox52;
        private Telerik.Reporting.TextBox textBox55;
        private Telerik.Reporting.TextBox textBox59;
        private Telerik.Reporting.TextBox textBox60;
        private Telerik.Reporting.TextBox textBox89;
        private Telerik.Reporting.TextBox textBox62;
        private Telerik.Reporting.TextBox textBox65;
        private Telerik.Reporting.TextBox textBox87;
        private Telerik.Reporting.TextBox textBox92;
        private Telerik.Reporting.TextBox textBox93;
        private Telerik.Reporting.Table table3;
        private Telerik.Reporting.TextBox textBox99;
        private Telerik.Reporting.TextBox textBox100;
        private Telerik.Reporting.TextBox textBox101;
        private Telerik.Reporting.TextBox textBox105;
        private Telerik.Reporting.TextBox textBox106;
        private Telerik.Reporting.TextBox textBox109;
        private Telerik.Reporting.TextBox textBox110;
        private Telerik.Reporting.TextBox textBox111;
        private Telerik.Reporting.TextBox textBox112;
        private Telerik.Reporting.TextBox textBox113;
        private Telerik.Reporting.TextBox textBox123;
        private Telerik.Reporting.TextBox textBox124;
        private Telerik.Reporting.TextBox textBox138;
        private Telerik.Reporting.TextBox textBox102;
        private Telerik.Reporting.TextBox textBox103;
        private Telerik.Reporting.TextBox textBox104;
        private Telerik.Reporting.TextBox textBox107;
        private Telerik.Reporting.TextBox textBox4;
        private Telerik.Reporting.TextBox textBox39;
        private Telerik.Reporting.TextBox textBox95;
        private Telerik.Reporting.TextBox textBox96;
        private Telerik.Reporting.TextBox textBox97;
        private Telerik.Reporting.TextBox textBox98;
        private Telerik.Reporting.TextBox textBox121;
        private Telerik.Reporting.TextBox textBox115;
        private Telerik.Reporting.TextBox textBox117;
        private Telerik.Reporting.TextBox textBox24;
        private Telerik.Reporting.TextBox textBox120;
        private Telerik.Reporting.ObjectDataSource monthYearDS;
        private Telerik.Reporting.TextBox textBox122;
        private Telerik.Reporting.ObjectDataSource getPartIIIBedsAndOccupancySPDS;
        private Telerik.Reporting.TextBox textBox129;
        private Telerik.Reporting.TextBox textBox69;
        private Telerik.Reporting.TextBox textBox125;
        private Telerik.Reporting.TextBox textBox71;
        private Telerik.Reporting.TextBox textBox126;
        private Telerik.Reporting.TextBox textBox74;
        private Telerik.Reporting.TextBox textBox127;
        private Telerik.Reporting.TextBox textBox77;
        private Telerik.Reporting.TextBox textBox86;
        private Telerik.Reporting.TextBox textBox72;
        private Telerik.Reporting.TextBox textBox75;
        private Telerik.Reporting.TextBox textBox78;
        private Telerik.Reporting.TextBox textBox80;
        private Telerik.Reporting.TextBox textBox81;
        private Telerik.Reporting.TextBox textBox83;
        private Telerik.Reporting.TextBox textBox108;
        private Telerik.Reporting.TextBox textBox114;
        private Telerik.Reporting.TextBox textBox84;
        private Telerik.Reporting.TextBox textBox68;
        private Telerik.Reporting.TextBox textBox128;
        private Telerik.Reporting.TextBox textBox119;
        private Telerik.Reporting.TextBox textBox118;

        public InpatientServicesByMonth()
        {
            InitializeComponent();
        }

        ///Part I - Adult/ peds to mental health
        public IDataAdapter GetPartIAdultToMHCensus(string facilityId, DateTime fromDate)
        {
            // All four data methods start the same way: the caller may pass any day of the month,
            // and this line drops the day so the range always starts on day 1.
            DateTime firstDateOfMonth = new DateTime(fromDate.Year, fromDate.Month, 1);
            // DaysInMonth accounts for leap years, so a fromDate anywhere in February of a leap
            // year gives 29, and the range ends on day 29 rather than day 28.
            int lastDate = DateTime.DaysInMonth(fromDate.Year, fromDate.Month);
            DateTime lastDateOfMonth = new DateTime(fromDate.Year, fromDate.Month, lastDate);

            // Both bounds are turned into their internal string form and pasted straight into the
            // SQL, where they are compared with the IEN column. The query therefore relies on IEN
            // ordering the census rows by date in the same form.
            string firstDateInternal = firstDateOfMonth.ToInternal();
            string lastDateInternal = lastDateOfMonth.ToInternal();
            detail.Visible = true;

            using (ReportUnitOfWork reportUow = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                // The session is scoped to the given facility through session variables, so the
                // census rows read below are the ones visible for that facility's session.
                CacheConnection connection = reportUow.StartSessionWithSessionVariables(facilityId);
                StringBuilder sqlQuery = new StringBuilder();               
                // The outer select wraps every union branch and applies nvl to BOM and EOM. Those
                // two come from scalar subqueries that yield null when the month has no census
                // rows for a service, so an empty month shows 0 there. Adm, Deaths, Discharges and
                // Days already carry their own nvl.
                sqlQuery.Append("select Service, nvl(BOM,0) Bom, Adm, Deaths, Discharges, nvl(EOM,0) EOM, Days from (");

                // Adult row for the listed set of specialty codes, using only the ADULT columns.
                // BOM is the summed ADULTS_REMAINING of the earliest CENSUS_DATE in the month,
                // found by grouping per date, sorting ascending and taking the top one. EOM
                // repeats this in descending order, so it is the latest date's total. Days adds
                // every day's remaining count to the one-day patients, so 3 patients staying all
                // of a 30-day month with no one-day patients give 90.
                sqlQuery.Append("select 'MEDICAL & SURGICAL (Adult)' Service, (select top (1) sum(nvl(ADULTS_REMAINING,0)) " +
                    "from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and IEN between " + firstDateInternal + " and " + lastDateInternal +
                    " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, nvl(SUM(CD.ADULT_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) Discharges, " +
                    "(select top(1) sum(nvl(ADULTS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) " +
                    "and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                    "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD " +
                    "where CD.ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) " +
                    "and CD.IEN between " + firstDateInternal + " and " + lastDateInternal);

                // UNION ALL keeps every branch's row even when two services produce identical
                // values. Each branch aggregates without GROUP BY, so each yields exactly one row
                // even when no census rows match, and this query returns six rows.
                sqlQuery.Append(" union all ");

                // Pediatric row over the same specialty set as the adult row, but built only from
                // the PEDS columns. The two rows therefore split one group of specialties by age
                // instead of overlapping.
                sqlQuery.Append("select 'MEDICAL & SURGICAL (Ped.)' Service, (select top (1) sum(nvl(PEDS_REMAINING,0)) " +
                    "from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) " +
                    "and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, " +
                    "nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                    "(select top(1) sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) " +
                    "and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                    "nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD " +
                    "where CD.ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and CD.IEN between " + firstDateInternal + " and " + lastDateInternal );

                sqlQuery.Append(" union all ");

                // From here on, each service row adds the adult and pediatric columns together.
                // BOM sums (adult + peds) inside one SUM while EOM adds two separate SUMs. Because
                // nvl turns every null into 0 first, both forms give the same total. A date with
                // adults 4 and peds 1 counts as 5 either way.
                sqlQuery.Append("select 'OBSTETRIC' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 " +
                    "where ADT_CENSUSTREATING_SPECIALTY=8 and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                    "nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, " +
                    "nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                    "(select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=8 " +
                    "and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                    "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days " +
                    "from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=8 and CD.IEN between " + firstDateInternal + " and " + lastDateInternal );

                sqlQuery.Append(" union all ");

                // Same shape as the obstetric row, restricted to the single specialty code 13.
                sqlQuery.Append("select 'TUBERCULOSIS' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 " +
                    "where ADT_CENSUSTREATING_SPECIALTY=13 and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                    "nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, " +
                    "nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                    "(select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=13 " +
                    "and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                    "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days " +
                    "from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=13 and CD.IEN between " + firstDateInternal + " and " + lastDateInternal );

                sqlQuery.Append(" union all ");

                // Same shape again, restricted to specialty code 15.
                sqlQuery.Append("select 'ALCOHOLISM/SUBSTANCE ABUSE' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 " +
                    "where ADT_CENSUSTREATING_SPECIALTY=15 and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                    "nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                    "(select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=15 " +
                    "and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                    "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days " +
                    "from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=15 and CD.IEN between " + firstDateInternal + " and " + lastDateInternal );

                sqlQuery.Append(" union all ");

                // The last branch, for specialty code 12, also closes the parenthesis opened by
                // the outer select. A new branch added after it must move that closing
                // parenthesis.
                sqlQuery.Append("select 'MENTAL HEALTH' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 " +
                    "where ADT_CENSUSTREATING_SPECIALTY=12 and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                    "nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                    "(select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=12 " +
                    "and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                    "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days " +
                    "from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=12 and CD.IEN between " + firstDateInternal + " and " + lastDateInternal + ")");

                // The adapter only holds the SQL text and the connection. Rows are read when the
                // adapter is filled, not while this method runs.
                return new CacheDataAdapter(sqlQuery.ToString(), (CacheADOConnection)connection);
            }
        }

        /// <summary>
        /// Part I -- newborn through day surgery
        /// </summary>
        public IDataAdapter GetPartINewBornToDaySurgeryCensus(string facilityId, DateTime fromDate)
        {
            // Computes the same month bounds as the adult query, but leaves the detail section's
            // visibility unchanged.
            DateTime firstDateOfMonth = new DateTime(fromDate.Year, fromDate.Month, 1);
            int lastDate = DateTime.DaysInMonth(fromDate.Year, fromDate.Month);
            DateTime lastDateOfMonth = new DateTime(fromDate.Year, fromDate.Month, lastDate);

            string firstDateInternal = firstDateOfMonth.ToInternal();
            string lastDateInternal = lastDateOfMonth.ToInternal();

            using (ReportUnitOfWork reportUow = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                CacheConnection connection = reportUow.StartSessionWithSessionVariables(facilityId);
                StringBuilder sqlQuery = new StringBuilder();
                sqlQuery.Append("select Service, nvl(BOM,0) Bom, Adm, Deaths, Discharges, nvl(EOM,0) EOM, Days from (");
               
                // Newborn row for specialty code 7, combining adult and pediatric columns. This
                // code is the one the peak-and-minimum query leaves out.
                sqlQuery.Append("select 'NEWBORN' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 " +
                    "where ADT_CENSUSTREATING_SPECIALTY=7 and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                    "nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                    "(select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=7 and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                    "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days " +
                    "from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=7 and CD.IEN between " + firstDateInternal + " and " + lastDateInternal );

                sqlQuery.Append(" union all ");

                // Swing-bed row for specialty code 21, built with the same BOM, counts, EOM and
                // Days formulas as the newborn row.
                sqlQuery.Append("select 'SWING BEDS' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=21 and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, (select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=21 and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=21 and CD.IEN between " + firstDateInternal + " and " + lastDateInternal);

                sqlQuery.Append(" union all ");

                // The observation row pools the whole listed range of specialty codes into one
                // row. Counts from all of those codes, and the per-date BOM and EOM totals, are
                // summed together.
                sqlQuery.Append("select 'OBSERVATIONS' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY in (24,25,26,27,28,29,30,31,32,33,34,35,36,37,38,39,40,41,42) and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, (select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY in (24,25,26,27,28,29,30,31,32,33,34,35,36,37,38,39,40,41,42) and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (24,25,26,27,28,29,30,31,32,33,34,35,36,37,38,39,40,41,42) and CD.IEN between " + firstDateInternal + " and " + lastDateInternal );

                sqlQuery.Append(" union all ");

                // Day-surgery row for specialty code 43. It closes the outer select's parenthesis,
                // so it must stay the last branch.
                sqlQuery.Append("select 'DAY SURGERY' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=43 and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, (select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=43 and IEN between " + firstDateInternal + " and " + lastDateInternal + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=43 and CD.IEN between " + firstDateInternal + " and " + lastDateInternal + ")");

                return new CacheDataAdapter(sqlQuery.ToString(), (CacheADOConnection) connection);
            }
        }

	    /// <summary>
	    /// Returns one row with the highest and lowest per-row census in the month, across all
	    /// specialties except code 7. Each census row is measured on its own, with no grouping by
	    /// date.
	    /// </summary>
	    public IDataAdapter GetPeakAndMinExcludingNewborn(string facilityId, DateTime fromDate)
        {
            DateTime firstDateOfMonth = new DateTime(fromDate.Year, fromDate.Month, 1);
            int lastDate = DateTime.DaysInMonth(fromDate.Year, fromDate.Month);
            DateTime lastDateOfMonth = new DateTime(fromDate.Year, fromDate.Month, lastDate);

            string firstDateInternal = firstDateOfMonth.ToInternal();
            string lastDateInternal = lastDateOfMonth.ToInternal();

            using (ReportUnitOfWork reportUow = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                CacheConnection connection = reportUow.StartSessionWithSessionVariables(facilityId);
                StringBuilder sqlQuery = new StringBuilder();

                // ADULTS_REMAINING + PEDS_REMAINING is null whenever either column is null, and
                // MAX skips such rows. If no row in the month qualifies, Peak is null.
                sqlQuery.Append("select MAX(ADULTS_REMAINING + PEDS_REMAINING) Peak,");
                // A negative minimum is reported as 0, so a row summing to -2 shows as 0. When MIN
                // is null, the comparison is not true and the ELSE branch returns the null
                // unchanged.
                sqlQuery.Append(" CASE When MIN(ADULTS_REMAINING + PEDS_REMAINING)<0 THEN 0 ELSE MIN(ADULTS_REMAINING + PEDS_REMAINING) END Minimum");
                sqlQuery.Append(" from bmw.CENSUS_DATE_9009016_6c9009016_61 where IEN between " + firstDateInternal + " and " + lastDateInternal + " and ADT_CENSUSTREATING_SPECIALTY <> 7");

                // As in the other methods, the query runs only when the report fills this adapter.
                return new CacheDataAdapter(sqlQuery.ToString(), (CacheADOConnection)connection);
            }
        }

        /// <summary>
        /// Hands the month range to a stored procedure instead of querying the census table
        /// directly, so the shape of the result depends on that procedure.
        /// </summary>
        public IDataAdapter GetPartIIIBedsAndOccupancy(string facilityId, DateTime fromDate)
        {
            DateTime firstDateOfMonth = new DateTime(fromDate.Year, fromDate.Month, 1);
            int lastDate = DateTime.DaysInMonth(fromDate.Year, fromDate.Month);
            DateTime lastDateOfMonth = new DateTime(fromDate.Year, fromDate.Month, lastDate);

            // Overwrites the parameter with day 1 of its month. Both ends passed to the procedure
            // are then whole-month bounds, whatever day the caller supplied.
            fromDate = firstDateOfMonth;
            DateTime toDate = lastDateOfMonth;

            using (ReportUnitOfWork reportUow = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                CacheConnection connection = reportUow.StartSessionWithSessionVariables(facilityId);
                StringBuilder sqlQuery = new StringBuilder();
                // Dates go in as month abbreviation, two-digit day and four-digit year text, so
                // the first of February becomes "Feb 01, " followed by the year. A null facilityId
                // becomes an empty string, and any single quote in it is doubled so the value
                // stays inside its quoted literal.
                sqlQuery.Append("call BMW_BSF_SP.BDG_GetRangeOfMonthCensusQ('" + fromDate.ToString("MMM dd, yyyy") + "','" + toDate.ToString("MMM dd, yyyy") + "','" + (facilityId ?? string.Empty).Replace("'", "''") + "')");
                
                // The call text is wrapped in an adapter just like the SELECT queries, so the
                // report reads the procedure's result set the same way.
                return new CacheDataAdapter(sqlQuery.ToString(), (CacheADOConnection)connection);
            }
        }
    }
}
