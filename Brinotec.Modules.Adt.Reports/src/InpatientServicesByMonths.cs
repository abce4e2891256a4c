using System;
using System.Text;

using InterSystems.Data.CacheClient;

using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Util;

#region Telerik.Reporting

using Telerik.Reporting;
using Telerik.Reporting.Drawing;

#endregion

namespace Brinotec.Modules.Adt.Reports
{
    public partial class InpatientServicesByMonths : Report
    {
        /// <summary>
        /// Report sections, tables, text boxes and object data sources are declared here with no
        /// initializer. Among the members shown, only GetPartIAdultToMHCensus touches any of them,
        /// when it sets detail visible.
        /// </summary>
        private PageHeaderSection pageHeaderSection1;
        private DetailSection detail;
        private PageFooterSection pageFooterSection1;
        private Table tblPartI;
        private TextBox textBox13;
        private TextBox textBox14;
        private TextBox textBox23;
        private TextBox textBox25;
        private TextBox textBox26;
        private TextBox textBox20;
        private TextBox textBox15;
        private TextBox textBox1;
        private TextBox textBox16;
        private TextBox textBox2;
        private TextBox textBox29;
        private TextBox textBox21;
        private TextBox textBox33;
        private TextBox textBox37;
        private TextBox txtPatientD;
        private ObjectDataSource getPart1ACensusDS;
        private TextBox textBox57;
        private TextBox textBox3;
        private TextBox txtDeaths;
        private TextBox textBox5;
        private TextBox textBox6;
        private TextBox textBox7;
        private TextBox textBox19;
        private TextBox textBox8;
        private TextBox textBox9;
        private TextBox textBox10;
        private TextBox textBox11;
        private TextBox textBox12;
        private TextBox textBox17;
        private Table table1;
        private TextBox textBox18;
        private TextBox textBox22;
        private TextBox textBox27;
        private TextBox textBox28;
        private TextBox textBox30;
        private TextBox textBox42;
        private TextBox textBox43;
        private TextBox textBox44;
        private TextBox textBox45;
        private TextBox textBox46;
        private TextBox textBox47;
        private TextBox textBox48;
        private TextBox textBox49;
        private TextBox textBox31;
        private ObjectDataSource getPart1BCensusDS;
        private TextBox textBox32;
        private TextBox textBox34;
        private TextBox textBox35;
        private ObjectDataSource getPeakAndMinExNewBornDS;
        private TextBox textBox36;
        private TextBox textBox38;
        private Table table2;
        private TextBox textBox53;
        private TextBox textBox54;
        private TextBox textBox40;
        private TextBox textBox41;
        private TextBox textBox56;
        private TextBox textBox63;
        private TextBox textBox66;
        private TextBox textBox79;
        private TextBox textBox51;
        private TextBox textBox50;
        private TextBox textBox58;
        private TextBox textBox61;
        private TextBox textBox64;
        private TextBox textBox67;
        private TextBox textBox70;
        private TextBox textBox73;
        private TextBox textBox90;
        private TextBox textBox94;
        private TextBox textBox76;
        private TextBox textBox82;
        private TextBox textBox85;
        private TextBox textBox88;
        private TextBox textBox91;
        private TextBox textBox52;
        private TextBox textBox55;
        private TextBox textBox59;
        private TextBox textBox60;
        private TextBox textBox89;
        private TextBox textBox62;
        private TextBox textBox65;
        private TextBox textBox87;
        private TextBox textBox92;
        private TextBox textBox93;
        private Table table3;
        private TextBox textBox99;
        private TextBox textBox100;
        private TextBox textBox101;
        private TextBox textBox105;
        private TextBox textBox106;
        private TextBox textBox109;
        private TextBox textBox110;
        private TextBox textBox111;
        private TextBox textBox112;
        private TextBox textBox113;
        private TextBox textBox123;
        private TextBox textBox124;
        private TextBox textBox138;
        private TextBox textBox102;
        private TextBox textBox103;
        private TextBox textBox104;
        private TextBox textBox107;
        private TextBox textBox4;
        private TextBox textBox39;
        private TextBox textBox95;
        private TextBox textBox96;
        private TextBox textBox97;
        private TextBox textBox98;
        private TextBox textBox121;
        private TextBox textBox115;
        private TextBox textBox117;
        private TextBox textBox24;
        private TextBox textBox120;
        private ObjectDataSource monthYearDS;
        private TextBox textBox122;
        private ObjectDataSource getPartIIIBedsAndOccupancySPDS;
        private TextBox textBox129;
        private TextBox textBox69;
        private TextBox textBox125;
        private TextBox textBox71;
        private TextBox textBox126;
        private TextBox textBox74;
        private TextBox textBox127;
        private TextBox textBox77;
        private TextBox textBox86;
        private TextBox textBox72;
        private TextBox textBox75;
        private TextBox textBox78;
        private TextBox textBox80;
        private TextBox textBox81;
        private TextBox textBox83;
        private TextBox textBox108;
        private TextBox textBox114;
        private TextBox textBox84;
        private TextBox textBox68;
        private TextBox textBox128;
        private TextBox textBox119;
        private TextBox textBox118;

        public InpatientServicesByMonths()
        {
            //
            // Required for telerik Reporting designer support
            //
            InitializeComponent();
        }

        // This is function for partI ==> Part A
        public System.Data.IDataAdapter GetPartIAdultToMHCensus(string facilityId, DateTime fromDate, DateTime toDate)
        {
            // Widen the range to whole months. A fromDate on any day of a month becomes day 1 of
            // that month. DaysInMonth gives the last day of toDate's month, so a toDate in a
            // 30-day month becomes day 30 and a February toDate in a leap year becomes day 29.
            // Both bounds are inclusive in the BETWEEN clauses below.
            DateTime firstDayOfFromMonth = new DateTime(fromDate.Year, fromDate.Month, 1);
            int numberOfDays = DateTime.DaysInMonth(toDate.Year, toDate.Month);
            DateTime lastDayOfToMonth = new DateTime(toDate.Year, toDate.Month, numberOfDays); 


            // These converted strings are pasted unquoted into every IEN BETWEEN clause, so census
            // rows are chosen by comparing IEN against the ToInternal form of the widened bounds.
            string fromDate1 = firstDayOfFromMonth.ToInternal();
            string toDate1 = lastDayOfToMonth.ToInternal();

            // Makes the detail section visible on every call, before any query text is built.
            detail.Visible = true;
            using (var uow = ReportsContainerProvider.Instance.GetUnitOfWork())
            {               
                // Opens a session for this facility on the unit of work. The connection it returns
                // is cast to CacheADOConnection when the adapter is built, so any other connection
                // type makes that cast throw.
                var uowCon = uow.StartSessionWithSessionVariables(facilityId);

                StringBuilder commandText = new StringBuilder();

                // Adult-------------------


                commandText.Append("select Service, nvl(BOM,0) Bom, Adm, Deaths, Discharges, nvl(EOM,0) EOM, Days from (");
                // Each union branch yields exactly one row, because an aggregate SELECT with no
                // GROUP BY returns a row even when nothing matches, and nvl(SUM(...),0) turns an
                // empty sum into 0. BOM groups the listed specialty codes by CENSUS_DATE, sorts
                // ascending and takes the top row, giving the adult remaining total on the
                // earliest date in range. EOM is the same subquery sorted descending, giving the
                // latest date. For example, 10 remaining on the first date and 12 on the last give
                // BOM 10 and EOM 12. Days adds remaining and one-day patients across every
                // matching row.
                commandText.Append("select 'MEDICAL & SURGICAL (Adult)' Service, (select top (1) sum(nvl(ADULTS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                                                  "nvl(SUM(CD.ADULT_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) Discharges, " +
                                                  "(select top(1) sum(nvl(ADULTS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                                                  "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and CD.IEN between " + fromDate1 + " and " + toDate1);
                commandText.Append(" union all ");

                // Uses the same specialty code list and the same shape as the adult row, but every
                // column reads the PEDS_ fields instead of the ADULT_ ones.
                commandText.Append("select 'MEDICAL & SURGICAL (Ped.)' Service, (select top (1) sum(nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                                                  "nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                                                  "(select top(1) sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                                                  "nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and CD.IEN between " + fromDate1 + " and " + toDate1);
                commandText.Append(" union all ");

                // From this branch on, each row filters one specialty code (8 here), and every
                // measure adds the adult and pediatric fields. For example, 3 adult and 1
                // pediatric admissions give Adm 4. BOM sums the two fields per row, while EOM adds
                // two separate sums; since nvl removes nulls first, both give the same total.
                commandText.Append("select 'OBSTETRIC' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=8 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                                                  "nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                                                  "(select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=8 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                                                  "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=8 and CD.IEN between " + fromDate1 + " and " + toDate1);
                commandText.Append(" union all ");

                // Same pattern as the OBSTETRIC branch, but with code 13. The next two branches
                // differ only in using codes 15 and 12 and their labels.
                commandText.Append("select 'TUBERCULOSIS' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=13 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                                                  "nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                                                  "(select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=13 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                                                  "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=13 and CD.IEN between " + fromDate1 + " and " + toDate1);
                commandText.Append(" union all ");

                commandText.Append("select 'ALCOHOLISM/SUBSTANCE ABUSE' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=15 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                                                  "nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                                                  "(select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=15 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                                                  "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=15 and CD.IEN between " + fromDate1 + " and " + toDate1);
                commandText.Append(" union all ");

                // This last branch appends the ')' that closes the derived table opened by the
                // outer select, so any branch added after it must take over that parenthesis. The
                // outer select turns a null BOM or EOM, which happens when no census date falls in
                // range, into 0.
                commandText.Append("select 'MENTAL HEALTH' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=12 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                                                  "nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                                                  "(select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=12 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                                                  "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=12 and CD.IEN between " + fromDate1 + " and " + toDate1 + ")");

                // End of Part I Part A
                return new CacheDataAdapter(commandText.ToString(), (CacheADOConnection)uowCon);
            }            
        }
        // This is function for partI ==> Part B
        public System.Data.IDataAdapter GetPartINewBornToDaySurgeryCensus(string facilityId, DateTime fromDate, DateTime toDate)
        {
            DateTime firstDayOfFromMonth = new DateTime(fromDate.Year, fromDate.Month, 1);
            int numberOfDays = DateTime.DaysInMonth(toDate.Year, toDate.Month);
            DateTime lastDayOfToMonth = new DateTime(toDate.Year, toDate.Month, numberOfDays); 
            string fromDate1 = firstDayOfFromMonth.ToInternal();
            string toDate1 = lastDayOfToMonth.ToInternal();

            using (var uow = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                // Opens a separate session for this facility, independent of the one Part A uses.
                var uowCon = uow.StartSessionWithSessionVariables(facilityId);              
                StringBuilder commandText = new StringBuilder();

                // Uses the same outer wrapper as Part A: one row per service, with a null BOM or
                // EOM replaced by 0. All four branches below add the adult and pediatric fields,
                // like the Part A rows from OBSTETRIC on.
                commandText.Append("select Service, nvl(BOM,0) Bom, Adm, Deaths, Discharges, nvl(EOM,0) EOM, Days from (");

                // The row labeled NEWBORN filters specialty code 7, the same code the peak/minimum
                // query leaves out.
                commandText.Append("select 'NEWBORN' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=7 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                                                   "nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                                                   "(select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=7 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                                                   "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=7 and CD.IEN between " + fromDate1 + " and " + toDate1);
                commandText.Append(" union all ");

                // A single-code row for code 21, built exactly like the NEWBORN row.
                commandText.Append("select 'SWING BEDS' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=21 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                                                    "nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                                                    "(select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=21 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                                                    "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=21 and CD.IEN between " + fromDate1 + " and " + toDate1);
                commandText.Append(" union all ");

                // OBSERVATIONS pools the nineteen codes 24 through 42 into one row. BOM and EOM
                // are the pooled total on the first and last census date in range, and the flow
                // measures are summed over all nineteen codes.
                commandText.Append("select 'OBSERVATIONS' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY in (24,25,26,27,28,29,30,31,32,33,34,35,36,37,38,39,40,41,42) and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                                                    "nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                                                    "(select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY in (24,25,26,27,28,29,30,31,32,33,34,35,36,37,38,39,40,41,42) and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                                                    "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (24,25,26,27,28,29,30,31,32,33,34,35,36,37,38,39,40,41,42) and CD.IEN between " + fromDate1 + " and " + toDate1);
                commandText.Append(" union all ");

                // The final Part B branch closes the derived table's parenthesis, as the last Part
                // A branch does.
                commandText.Append("select 'DAY SURGERY' Service, (select top(1) sum(nvl(ADULTS_REMAINING,0) + nvl(PEDS_REMAINING,0)) from  BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=43 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE asc) BOM, " +
                                                   "nvl(SUM(CD.ADULT_ADMISSIONS),0) + nvl(SUM(CD.PEDS_ADMISSIONS),0) Adm, nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) Deaths, nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) Discharges, " +
                                                   "(select top(1) sum(nvl(ADULTS_REMAINING,0)) + sum(nvl(PEDS_REMAINING,0)) from BMW.CENSUS_DATE_9009016_6c9009016_61 where ADT_CENSUSTREATING_SPECIALTY=43 and IEN between " + fromDate1 + " and " + toDate1 + " group by CENSUS_DATE order by CENSUS_DATE desc) EOM, " +
                                                   "nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=43 and CD.IEN between " + fromDate1 + " and " + toDate1 + ")");
                
                // End of Part I             

                return new CacheDataAdapter(commandText.ToString(), (CacheADOConnection)uowCon);
            }                                              
        }

        /// <summary>
        /// Returns the highest and lowest remaining census count over the whole-month range,
        /// leaving out specialty code 7.
        /// </summary>
        public System.Data.IDataAdapter GetPeakAndMinExcludingNewborn(string facilityId, DateTime fromDate, DateTime toDate)
        {
            DateTime firstDayOfFromMonth = new DateTime(fromDate.Year, fromDate.Month, 1);
            int numberOfDays = DateTime.DaysInMonth(toDate.Year, toDate.Month);
            DateTime lastDayOfToMonth = new DateTime(toDate.Year, toDate.Month, numberOfDays);
            string fromDate1 = firstDayOfFromMonth.ToInternal();
            string toDate1 = lastDayOfToMonth.ToInternal();
            // Compares the caller's raw dates, not the widened bounds. Equal fromDate and toDate
            // return null even though the widened range would cover a full month, while two
            // different days in the same month still run the query. The conversions above run
            // before this check either way.
            if (fromDate == toDate)
            {
                return null;
            }

            using (var uow = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                // The facility id only selects the session here; the SQL itself has no facility
                // filter.
                var uowCon = uow.StartSessionWithSessionVariables(facilityId);              
                StringBuilder commandText = new StringBuilder();
                // Peak and Minimum
                commandText.Append("select MAX(ADULTS_REMAINING + PEDS_REMAINING) Peak,");
                // A negative minimum is reported as 0 and any other minimum passes through: -2
                // becomes 0, and 5 stays 5.
                commandText.Append(" CASE When MIN(ADULTS_REMAINING + PEDS_REMAINING)<0 THEN 0 ELSE MIN(ADULTS_REMAINING + PEDS_REMAINING) END Minimum");
                // With no matching rows, this aggregate still returns one row, but Peak and
                // Minimum are null there because no nvl wraps them.
                commandText.Append(" from bmw.CENSUS_DATE_9009016_6c9009016_61 where IEN between " + fromDate1 + " and " + toDate1 + " and ADT_CENSUSTREATING_SPECIALTY <> 7");              
                return new CacheDataAdapter(commandText.ToString(), (CacheADOConnection)uowCon);
            }
        }

        /// <summary>
        /// Asks a stored procedure for the Part III bed and occupancy figures over the caller's
        /// dates for this facility.
        /// </summary>
        public System.Data.IDataAdapter GetPartIIIBedsAndOccupancy(string facilityId, DateTime fromDate, DateTime toDate)
        {
            // Only a reversed range returns null. Equal dates go through, unlike the equality
            // check in GetPeakAndMinExcludingNewborn.
            if (fromDate > toDate)
            {
                return null;
            }         

            using (var uow = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                // The facility id is used twice: here to open the session, and below as the
                // procedure's third argument.
                var uowCon = uow.StartSessionWithSessionVariables(facilityId);                
                StringBuilder commandText = new StringBuilder();
                // The three '?' placeholders are positional, and the parameters are added in the
                // order fromDate, toDate, facilityId to match them. Reordering the Add calls would
                // shift the values.
                commandText.Append("call BMW_BSF_SP.BDG_GetRangeOfMonthCensusQ(?,?,?)");
                var command = new CacheCommand(commandText.ToString(), uowCon);
                // The dates are passed as given, with no whole-month widening, as text in the "MMM
                // dd, yyyy" pattern. No format provider is passed, so the month abbreviation
                // follows the current culture.
                command.Parameters.Add(new CacheParameter { ParameterName = "fromDate", Value = fromDate.ToString("MMM dd, yyyy") });
                command.Parameters.Add(new CacheParameter { ParameterName = "toDate", Value = toDate.ToString("MMM dd, yyyy") });
                // A null facilityId is sent as DBNull.Value instead of a null parameter value.
                command.Parameters.Add(new CacheParameter { ParameterName = "facilityId", Value = (object)facilityId ?? DBNull.Value });
                // Unlike the other three methods, this adapter wraps a parameterized command, so
                // the SQL text is fixed and only the parameter values change between calls.
                return new CacheDataAdapter(command);
            }
        }

    }
}
