/*
 * Builds one facility's single-row monthly statistics query over the census and patient movement
 * tables, and hands back an unexecuted Caché data adapter for the report to fill. The requested
 * range is widened to whole months, and those bounds are written into the SQL text as quoted
 * yyyy-MM-dd literals. Nested scalar subqueries compute patient days, deaths plus discharges,
 * discharges, length of stay and bed counts by treating specialty and ward type. An outer select
 * turns them into occupancy, average stay and daily-load figures. The only bound values are five
 * copies of the facility id, matched by position to the question-mark placeholders.
 */
using System;
using System.Data;
using Brinotec.Infrastructure.Core;
using InterSystems.Data.CacheClient;
using System.Text;


// Re-enable strange warnings disabled by TelerikReporting template.
#pragma warning restore 1591

namespace Brinotec.Modules.Adt.Reports
{
    /// <summary>
    /// Summary description for InpatientServicesByMonths.
    /// </summary>
    public partial class InpatientServicesByMonths : Telerik.Reporting.Report
    {
        #region Public Methods and Operators

        /// <summary>
        /// Takes the facility id, which is used both for the session and for the ward filters, plus
        /// two dates whose months bound the report, and returns the adapter for the caller to fill.
        /// </summary>
        public IDataAdapter GetPartIVComments(string facilityId, DateTime fromDate, DateTime toDate)
        {
            // Widens the start to day 1 of its month and the end to the last day of its month. For
            // example, a day-14 start and a day-10 end in a 31-day month become day 1 and day 31.
            var startDate = new DateTime(fromDate.Year, fromDate.Month, 1);
            var endDate = new DateTime(toDate.Year, toDate.Month, DateTime.DaysInMonth(toDate.Year, toDate.Month));
            // The parameters are overwritten so every later literal in the SQL uses the
            // whole-month bounds. DateDiff on them plus one gives the day count: for a single
            // 30-day month, DateDiff is 29, plus 1 makes 30.
            fromDate = startDate;
            toDate = endDate;
            if (fromDate == toDate) return null;
            // The unit of work supplies the session, and everything that builds the adapter stays
            // inside this block.
            using (var unitOfWork = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                // Opens a session carrying the facility's session variables. The returned
                // connection is later cast to CacheADOConnection for the adapter, so it must be of
                // that type or the cast throws.
                var cx = unitOfWork.StartSessionWithSessionVariables(facilityId);

                // Text is appended in a fixed order: the outer select, then the comma-separated
                // scalar subqueries forming one row, then the closing parentheses. Moving a piece
                // breaks the nesting.
                var vQuery = new StringBuilder();


                // The outer select derives report figures from the single row of named subqueries
                // below. TOC divides total patient days by DateDiff('d', first, last) plus one, the
                // number of days in the range, and by total beds, then scales to a percentage. The
                // length-of-stay and daily-load ratios divide by deaths plus discharges or by that
                // same number of days. Each CASE turns a zero divisor into 1, so empty months yield the
                // numerator itself instead of a division error.
                vQuery.Append(@"select round(nvl((SDays/(DateDiff('d', '" + fromDate.ToString("yyyy-MM-dd") + "','" + toDate.ToString("yyyy-MM-dd") + "') + 1) / case SBeds when 0 then 1 when null then 1 else SBeds end) * 100,0),2) TOC, SDays, AADays ADays,PPDays PDays,NNDays NDays,ICU,PCU,Discharged, Total_los, round((ODays + ADays)/case ODeathDsch + ADeathDsch when 0 then 1 when null then 1 else ODeathDsch + ADeathDsch end ,2) ALOSA, round(PDays/case PDeathDsch when 0 then 1 when null then 1 else PDeathDsch end ,2) PLOSA, round(NDays/case NDeathDsch when 0 then 1 when null then 1 else NDeathDsch end ,2) NLOSA, round((ODays + ADays)/(DateDiff('d', '" + fromDate.ToString("yyyy-MM-dd") + "','" + toDate.ToString("yyyy-MM-dd") + "') + 1) ,2) AADPL, round(PDays/(DateDiff('d', '" + fromDate.ToString("yyyy-MM-dd") + "','" + toDate.ToString("yyyy-MM-dd") + "') + 1) ,2) PADPL, round((ODays + NDays)/(DateDiff('d', '" + fromDate.ToString("yyyy-MM-dd") + "','" + toDate.ToString("yyyy-MM-dd") + "') + 1) ,2) NADPL from (");

                // AADays, PPDays and NNDays hold one-day patients only and are renamed ADays,
                // PDays and NDays in the outer select list. The ratios there use the derived
                // columns ADays, PDays and NDays built further down, which also add patients
                // remaining.
                vQuery.Append(@" select (select nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (3,4) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') AADays,");

                // Counts one-day pediatric patients in the same specialties 3 and 4; the outer
                // select shows this as PDays.
                vQuery.Append(@" (select nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) PDays from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (3,4) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') PPDays,");

                // Counts one-day patients in specialty 7, adults and pediatrics together. Each SUM
                // gets its own nvl, so one empty column does not make the total null.
                vQuery.Append(@" (select nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) NDays from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=7 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') NNDays,");

                // Holds the first facility placeholder. It takes ward census for wards flagged
                // ICUSCU_WARD=1, joined through ward location and division to the facility's
                // institution pointer, adding patients remaining to one-day patients.
                vQuery.Append(@" (select nvl(sum(CW.PATIENTS_REMAINING),0) + nvl(SUM(CW.ONE_DAY_PATIENTS),0) ICU from bmw.GARRALIN_WARD_DEFINITION WD, bmw.CENSUS_DATE_9009016_2c9009016_21 CW, BMW.Ward_Location WL, BMW.MEdical_Center_Division MCD where WL.division=MCD.IEN and WD.WARD_NAME=WL.IEN and MCD.INSTITUTION_FILE_POINTER=? and CW.ADT_CENSUSWARD=WD.WARD_NAME and WD.ICUSCU_WARD=1 and CW.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') ICU,");

                // Holds the second placeholder and uses the same join, filtered on the
                // PROGRESSIVE_CARE_UNIT flag instead.
                vQuery.Append(@" (select nvl(sum(CW.PATIENTS_REMAINING),0) + nvl(SUM(CW.ONE_DAY_PATIENTS),0) PCU from bmw.GARRALIN_WARD_DEFINITION WD, bmw.CENSUS_DATE_9009016_2c9009016_21 CW, BMW.Ward_Location WL, BMW.MEdical_Center_Division MCD where WL.division=MCD.IEN and WD.WARD_NAME=WL.IEN and MCD.INSTITUTION_FILE_POINTER=? and CW.ADT_CENSUSWARD=WD.WARD_NAME and WD.PROGRESSIVE_CARE_UNIT=1 and CW.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') PCU,");

                // Counts movements with Transaction_02 = 1 for patients whose Eligibility_status
                // is 'I'. The upper bound gets 23:59:59 because datetime carries a time, and a
                // bare date would stop at the start of the last day.
                vQuery.Append(@" (select count(1) from BMW.PATIENT_MOVEMENT pm , bmw.patient p where p.ien=pm.Patient and pm.Transaction_02 = 1 and p.Eligibility_status = 'I' and datetime between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + " 23:59:59') Discharged,");

                // Sums, per matching movement, the days from the movement time to the discharge
                // checkout time, or to Now() when that is null; a three-day-old stay that is still
                // open adds 3. No nvl wraps this SUM, so with no matching movements the column is
                // null.
                vQuery.Append(@" (select  sum(DateDiff('d', DATETIME,nvl(DISCHARGECHECKOUT_MOVEMENT_DATETIME,Now()))) from BMW.PATIENT_MOVEMENT pm , bmw.patient p where p.ien=pm.Patient and pm.Transaction_02 = 1 and p.Eligibility_status = 'I' and datetime between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + " 23:59:59') Total_LOS,");

                // Adds specialty 8 deaths and discharges, adults and pediatrics. Together with
                // ADeathDsch this forms the ALOSA divisor.
                vQuery.Append(@" (select nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) + nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=8 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') ODeathDsch,");

                // Gives specialty 8 patient days, remaining plus one-day for both ages. ODays
                // feeds ALOSA, AADPL and NADPL.
                vQuery.Append(@" (select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=8 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') ODays,");

                // Gives adult patient days for specialties 3 and 4. Here nvl wraps the sum of the
                // two SUMs, so the result is 0 when no rows match.
                vQuery.Append(@" (select nvl(SUM(CD.ADULTS_REMAINING) + SUM(CD.ADULT_ONE_DAY_PATIENTS),0) from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (3,4) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') ADays,");

                // Adds adult deaths and discharges for specialties 3 and 4, the other half of the
                // ALOSA divisor.
                vQuery.Append(@" (select nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.ADULT_DISCHARGES),0) ADeathDsch from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (3,4) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') ADeathDsch,");

                // Adds pediatric deaths and discharges for specialties 3 and 4, which form the
                // PLOSA divisor.
                vQuery.Append(@" (select nvl(SUM(CD.PEDS_DEATHS),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) PDeathDsch from bmw.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (3,4) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') PDeathDsch,");

                // Gives pediatric patient days for specialties 3 and 4. The inner alias Days is
                // discarded, and the column is exposed as PDays for PLOSA and PADPL.
                vQuery.Append(@" (select nvl(SUM(CD.PEDS_REMAINING) + SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from bmw.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (3,4) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') PDays,");

                // Adds specialty 7 deaths and discharges for both ages, which form the NLOSA
                // divisor.
                vQuery.Append(@" (select nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) + nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) NDeathDsch from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=7 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') NDeathDsch,");

                // Gives specialty 7 patient days: the NLOSA numerator and, together with ODays,
                // the NADPL numerator.
                vQuery.Append(@" (select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=7 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') NDays,");


                // SBEDS is the total of ten bed columns from the one-row derived table opened on
                // the next line. TOC divides by it, with 0 replaced by 1.
                vQuery.Append(@" (select (AMB+ASB+PMB+PSB+OB+TB+AB+MHB+ICU+PCU) from");

                // Each bed column is summed over all of the facility's ward definitions under its
                // own nvl, so a facility with no wards yields 0 rather than null.
                vQuery.Append(@" (select nvl(SUM(ADULT_MEDICAL_BEDS),0) AMB, nvl(SUM(ADULT_SURGICAL_BEDS),0) ASB, nvl(SUM(PEDIATRIC_MEDICAL_BEDS),0) PMB, nvl(SUM(PEDIATRIC_SURGICAL_BEDS),0) PSB, nvl(SUM(OBSTETRIC_BEDS),0) OB, nvl(SUM(TUBERCULOSIS_BEDS),0) TB, nvl(SUM(ALCOHOLSUBSTANCE_ABUSE_BEDS),0) AB, nvl(SUM(MENTAL_HEALTH_BEDS),0) MHB,nvl(SUM(ICUSCU_BEDS),0) ICU , nvl(SUM(PCU_BEDS),0) PCU, nvl(SUM(NEWBORN_BEDS),0) NB,");

                // The scalar subqueries from here through OPCU are further columns of the same
                // derived table. The specialty list here matches the one used for SDays.
                vQuery.Append(@"(select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) Days from bmw.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') OA,");

                vQuery.Append(@" (select nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from bmw.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') OP,");

                vQuery.Append(@"(select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=8 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') OO,");

                vQuery.Append(@"(select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=13 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') OT,");

                vQuery.Append(@"(select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=15 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') OL,");

                vQuery.Append(@"(select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=12 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') OM,");

                vQuery.Append(@" (select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=7 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') ONB,");


                // Holds the third facility placeholder and uses the same ICU ward join as the ICU
                // column above.
                vQuery.Append(@"(select nvl(sum(CW.PATIENTS_REMAINING),0) + nvl(SUM(CW.ONE_DAY_PATIENTS),0) OI from bmw.GARRALIN_WARD_DEFINITION WD, bmw.CENSUS_DATE_9009016_2c9009016_21 CW, BMW.Ward_Location WL, BMW.MEdical_Center_Division MCD where WL.division=MCD.IEN and WD.WARD_NAME=WL.IEN and MCD.INSTITUTION_FILE_POINTER=? and CW.ADT_CENSUSWARD=WD.WARD_NAME and WD.ICUSCU_WARD=1 and CW.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') OICU,");

                // Holds the fourth placeholder. It is the last column of the derived table, so it
                // has no trailing comma.
                vQuery.Append(@"(select nvl(sum(CW.PATIENTS_REMAINING),0) + nvl(SUM(CW.ONE_DAY_PATIENTS),0) OP from bmw.GARRALIN_WARD_DEFINITION WD, bmw.CENSUS_DATE_9009016_2c9009016_21 CW, BMW.Ward_Location WL, BMW.MEdical_Center_Division MCD where WL.division=MCD.IEN and WD.WARD_NAME=WL.IEN and MCD.INSTITUTION_FILE_POINTER=? and CW.ADT_CENSUSWARD=WD.WARD_NAME and WD.PROGRESSIVE_CARE_UNIT=1 and CW.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "') OPCU");

                // Holds the fifth placeholder and keeps only ward definitions whose ward location
                // belongs to a division of the facility. The two closing parentheses end the
                // derived table and the SBEDS subquery.
                vQuery.Append(@" from BMW.GARRALIN_WARD_DEFINITION IW, BMW.Ward_Location WL, BMW.MEdical_Center_Division MCD where WL.division=MCD.IEN and IW.WARD_NAME=WL.IEN and MCD.INSTITUTION_FILE_POINTER=?)) SBEDS,");

                // SDays adds up the Days values of the union below and is the TOC numerator.
                vQuery.Append(@" (select sum(Days) SDays from (");	

                // This is the first of six rows: adult days for the general specialty list.
                vQuery.Append(@"select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "'");

                // Union all keeps duplicate rows. A plain union would merge, say, two groups that
                // both total 40 into one row, and SDays would come out 40 short.
                vQuery.Append(" union all ");	

                // Gives pediatric days for the same specialty list.
                vQuery.Append(@"select nvl(SUM(CD.PEDS_REMAINING) + SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "'");	

                vQuery.Append(" union all ");	

                // Gives specialty 8 days for both ages; rows for specialties 13, 15 and 12 follow
                // in the same form.
                vQuery.Append(@"select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=8 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "'");	

                vQuery.Append(" union all ");	

                // Gives specialty 13 days for both ages.
                vQuery.Append(@"select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=13 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "'");	

                vQuery.Append(" union all ");	

                // Gives specialty 15 days for both ages.
                vQuery.Append(@"select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=15 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "'");	

                vQuery.Append(" union all ");

                // The closing parentheses end the union's derived table, then the SDays subquery,
                // then the derived table opened after the outer select's from. This leaves one row
                // for the outer select.
                vQuery.Append(@"select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=12 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" + toDate.ToString("yyyy-MM-dd") + "')) SDays)");



                // The select command holds the finished text. No dates are bound, only the
                // facility placeholders.
                var devAdapter = new CacheDataAdapter(vQuery.ToString(), (CacheADOConnection)cx);

                // This must equal the number of question marks in the text: ICU, PCU, OICU, OPCU
                // and the bed filter. Parameters are positional, so adding a placeholder without
                // raising this count leaves one unbound.
                const int facilityIdPlaceholders = 5;
                for (var index = 0; index < facilityIdPlaceholders; index++)
                {
                    var facilityParameter = devAdapter.SelectCommand.CreateParameter();
                    // The cast lets ?? choose between a string and DBNull. A null facility id is
                    // sent as database NULL, which matches no institution pointer under =.
                    facilityParameter.Value = (object)facilityId ?? DBNull.Value;
                    devAdapter.SelectCommand.Parameters.Add(facilityParameter);
                }


                // Returned without being filled; the query runs when the caller fills the adapter.
                return devAdapter;
            }
        }

        #endregion
    }
}
