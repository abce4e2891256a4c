/*
 * Builds a data adapter for one month of inpatient census figures for one facility.
 * GetPartIVComments widens the given date to its calendar month and opens a unit of work and a
 * session for the facility. It then writes one SQL statement whose inner single-row select
 * collects counts as scalar subqueries from the census-by-date, census-by-ward, patient movement
 * and ward definition tables. The outer select turns those counts into an occupancy percent and
 * into average length of stay and average daily load columns. Dates and the facility id go into
 * the SQL text as quoted literals.
 */
using System;
using System.Linq;
using System.Text;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;
using System.Data;
using Telerik.Reporting.Processing;
using Ninject;
using Brinotec.Modules.Adt.Services;
using InterSystems.Data.CacheClient;

namespace Brinotec.Modules.Adt.Reports
{
    public partial class InpatientServicesByMonth : Telerik.Reporting.Report
    {
        /// <summary>
        /// Accepts any day of the wanted month and ignores its time of day, and facilityId may be
        /// null. The single result row has the columns TOC, SDays, ADays, PDays, NDays, ICU, PCU,
        /// Discharged, Total_los, ALOSA, PLOSA, NLOSA, AADPL, PADPL and NADPL.
        /// </summary>
        public IDataAdapter GetPartIVComments(string facilityId,DateTime fromDate)
        {
            // Snaps the range to a whole calendar month: a date on the 17th of a 30-day month
            // yields the 1st and the 30th, both at midnight. DaysInMonth accounts for leap years,
            // so February can end on the 29th.
            DateTime firstDayOfTheMonth = new DateTime(fromDate.Year, fromDate.Month, 1);
            // days is the month length, so the last day is always a valid date for the DateTime
            // constructor.
            int days = DateTime.DaysInMonth(fromDate.Year, fromDate.Month);
            DateTime lastDayOfTheMonth = new DateTime(fromDate.Year, fromDate.Month, days);
            // fromDate is overwritten so that every literal below uses the 1st. The yyyy-MM-dd
            // format drops the time, so the CENSUS_DATE filters compare whole days.
            fromDate = firstDayOfTheMonth;
            DateTime toDate = lastDayOfTheMonth;
            // Doubles each single quote so the id stays inside its SQL string literal: A'B becomes
            // A''B. A null id is turned into an empty string first, so Replace is never called on
            // null.
            string escapedFacilityId = (facilityId ?? string.Empty).Replace("'", "''");
              // The unit of work supplies the session whose connection is handed to the returned
              // adapter.
              using (var unit = ReportsContainerProvider.Instance.GetUnitOfWork())
              {
                  // The session receives the unescaped id. Only the SQL literals use the escaped
                  // copy.
                  var con = unit.StartSessionWithSessionVariables(facilityId);
                  StringBuilder sb = new StringBuilder();
                  // TOC is the occupancy percent: SDays divided by the DateDiff day span plus one,
                  // divided by SBeds, times 100. For example, SDays 600, 29 days and SBeds 25 give 600 /
                  // 29 = 20.69, then / 25 * 100 = 82.76. A bed total of 0 is replaced by 1 so the
                  // query does not fail on division by zero.
                  sb.Append("select round(nvl((SDays/(DateDiff('d', '"+fromDate.ToString("yyyy-MM-dd")+"','"+
                        toDate.ToString("yyyy-MM-dd")+"') + 1) / case SBeds when 0 then 1 when null then 1 else SBeds end) * 100,0),2) TOC, SDays, AADays ADays,");
                  // These columns pass the inner counts through, with AADays, PPDays and NNDays
                  // renamed to ADays, PDays and NDays in the output.
                  sb.Append("PPDays PDays,NNDays NDays,ICU,PCU,Discharged, Total_los, "); 

                  // ALOSA divides the occupied days of specialty 8 and of specialties 3 and 4 by
                  // their deaths plus discharges: 300 days over 40 gives 7.5. PLOSA and NLOSA do
                  // the same for the pediatric and the specialty 7 counts. These names resolve to
                  // the inner columns, so ADays, PDays and NDays here mean the remaining plus
                  // one-day totals. A zero divisor becomes 1.
                  sb.Append("round((ODays + ADays)/case ODeathDsch + ADeathDsch when 0 then 1 when null then 1 else ODeathDsch + ADeathDsch end ,2) ALOSA, " + //Average Length of Stay
                      "round(PDays/case PDeathDsch when 0 then 1 when null then 1 else PDeathDsch end ,2) PLOSA, " +
                      "round(NDays/case NDeathDsch when 0 then 1 when null then 1 else NDeathDsch end ,2) NLOSA, ");
                  
                  // Average daily patient load is bed days divided by the DateDiff span between
                  // the first and last day plus one, which is the number of days in the month.
                  sb.Append("round((ODays + ADays)/(DateDiff('d', '" + fromDate.ToString("yyyy-MM-dd") + "','" +
                        toDate.ToString("yyyy-MM-dd") + "') + 1) ,2) AADPL, ");
                  // PADPL uses pediatric days alone, and NADPL adds specialty 8 days to specialty
                  // 7 days, in the same way as AADPL. In a 30-day month, 450 days give 450 / 30 =
                  // 15.
                  sb.Append("round(PDays/(DateDiff('d', '" + fromDate.ToString("yyyy-MM-dd") + "','" +
                        toDate.ToString("yyyy-MM-dd") + "') + 1) ,2) PADPL, ");
                  sb.Append("round((ODays + NDays)/(DateDiff('d', '" + fromDate.ToString("yyyy-MM-dd") + "','" +
                        toDate.ToString("yyyy-MM-dd") + "') + 1) ,2) NADPL");

                  // The derived table is one select made only of scalar subqueries, with no FROM
                  // clause, so it yields one row, and the outer expressions work on single values.
                  sb.Append(" from (");

                  //For AADays: Select only data whose ADT_CENSUSTREATING_SPECIALTY in (3,4)
                  //For PPDays: Select only data whose ADT_CENSUSTREATING_SPECIALTY in (3,4)
                  //For NNDays: Select only data whose ADT_CENSUSTREATING_SPECIALTY in (7)
                  sb.Append(" select (select nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (3,4) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') AADays,");
                  // Each census subquery wraps SUM in nvl, so a month with no matching rows gives
                  // 0 rather than null.
                  sb.Append(" (select nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) PDays from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (3,4) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') PPDays,");
                  // NNDays adds adult and pediatric one-day patients, while the two columns above
                  // each count one age group.
                  sb.Append(" (select nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) NDays from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=7 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') NNDays,");

                  
                  //Containing count for ICU and PCU in an institution
                  sb.Append(" (select nvl(sum(CW.PATIENTS_REMAINING),0) + nvl(SUM(CW.ONE_DAY_PATIENTS),0) ICU from bmw.GARRALIN_WARD_DEFINITION WD, bmw.CENSUS_DATE_9009016_2c9009016_21 CW, BMW.Ward_Location WL, BMW.MEdical_Center_Division MCD " +
                         "where WL.division=MCD.IEN and WD.WARD_NAME=WL.IEN and MCD.INSTITUTION_FILE_POINTER='"+escapedFacilityId+"' and CW.ADT_CENSUSWARD=WD.WARD_NAME and WD.ICUSCU_WARD=1 and CW.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') ICU,");
                  // ICU above and PCU here join the per-ward census to ward definitions, ward
                  // locations and divisions. They keep wards whose division's institution pointer
                  // equals the facility, then pick ICU/SCU or progressive care wards by flag. Each
                  // sums remaining plus one-day patients over the month.
                  sb.Append(" (select nvl(sum(CW.PATIENTS_REMAINING),0) + nvl(SUM(CW.ONE_DAY_PATIENTS),0) PCU from bmw.GARRALIN_WARD_DEFINITION WD, bmw.CENSUS_DATE_9009016_2c9009016_21 CW, BMW.Ward_Location WL, BMW.MEdical_Center_Division MCD " +
                        "where WL.division=MCD.IEN and WD.WARD_NAME=WL.IEN and MCD.INSTITUTION_FILE_POINTER='" + escapedFacilityId + "' and CW.ADT_CENSUSWARD=WD.WARD_NAME and WD.PROGRESSIVE_CARE_UNIT=1 and CW.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') PCU,");

                  // Discharged counts movements with Transaction_02 = 1 for patients whose
                  // Eligibility_status is 'I'. The upper bound adds 23:59:59 because datetime
                  // carries a time, and without it movements after midnight on the last day would
                  // fall outside the range.
                  sb.Append(" (select count(1) from BMW.PATIENT_MOVEMENT pm , bmw.patient p where p.ien=pm.Patient and pm.Transaction_02 = 1 and p.Eligibility_status = 'I' and" +
                      " datetime between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + " 23:59:59') Discharged,");

                  // Total_LOS sums the day difference from each such movement to its checkout
                  // datetime, or to Now() when none is recorded. So the same month can give a
                  // larger total when the report is run later.
                  sb.Append(" (select  sum(DateDiff('d', DATETIME,nvl(DISCHARGECHECKOUT_MOVEMENT_DATETIME,Now()))) from BMW.PATIENT_MOVEMENT pm , bmw.patient p where p.ien=pm.Patient and pm.Transaction_02 = 1 and p.Eligibility_status = 'I' and" +
                      " datetime between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + " 23:59:59') Total_LOS,");

                  // ODeathDsch counts adult and pediatric deaths and discharges for specialty 8.
                  // ODays below counts remaining plus one-day patients for that specialty, and
                  // both feed ALOSA and AADPL.
                  sb.Append(" (select nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) + nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=8 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') ODeathDsch,");
                  sb.Append(" (select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=8 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') ODays,");
                 
                  
                  // nvl wraps the sum of the two SUMs, so when no rows match, both sums are null
                  // and the column becomes 0.
                  sb.Append(" (select nvl(SUM(CD.ADULTS_REMAINING) + SUM(CD.ADULT_ONE_DAY_PATIENTS),0) from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (3,4) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') ADays,");

                  // Adult deaths plus discharges for specialties 3 and 4 join ODeathDsch as the
                  // ALOSA divisor.
                  sb.Append(" (select nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.ADULT_DISCHARGES),0) ADeathDsch from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (3,4) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') ADeathDsch,");
                  // Pediatric deaths plus discharges for specialties 3 and 4 are the PLOSA
                  // divisor.
                  sb.Append(" (select nvl(SUM(CD.PEDS_DEATHS),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) PDeathDsch from bmw.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (3,4) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') PDeathDsch,");
                  // The inner alias Days is replaced by the outer alias PDays, which PLOSA and
                  // PADPL read.
                  sb.Append(" (select nvl(SUM(CD.PEDS_REMAINING) + SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from bmw.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (3,4) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') PDays,");
                  // Specialty 7 deaths plus discharges divide NDays in NLOSA. NDays below is the
                  // specialty 7 remaining plus one-day total used there and in NADPL.
                  sb.Append(" (select nvl(SUM(CD.ADULT_DEATHS),0) + nvl(SUM(CD.PEDS_DEATHS),0) + nvl(SUM(CD.ADULT_DISCHARGES),0) + nvl(SUM(CD.PEDS_DISCHARGES),0) NDeathDsch from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=7 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') NDeathDsch,");
                  sb.Append(" (select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=7 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') NDays,");

                  // SBEDS adds ten bed-count sums taken from the facility's ward definitions. It
                  // is the bed total that TOC divides by.
                  sb.Append(" (select (AMB+ASB+PMB+PSB+OB+TB+AB+MHB+ICU+PCU) from");
                  // Every bed column is summed under nvl, so a facility with no matching wards
                  // gives 0 beds, which TOC then replaces with 1.
                  sb.Append(" (select nvl(SUM(ADULT_MEDICAL_BEDS),0) AMB, nvl(SUM(ADULT_SURGICAL_BEDS),0) ASB, nvl(SUM(PEDIATRIC_MEDICAL_BEDS),0) PMB," +
                      " nvl(SUM(PEDIATRIC_SURGICAL_BEDS),0) PSB, nvl(SUM(OBSTETRIC_BEDS),0) OB, nvl(SUM(TUBERCULOSIS_BEDS),0) TB, " +
                      "nvl(SUM(ALCOHOLSUBSTANCE_ABUSE_BEDS),0) AB, nvl(SUM(MENTAL_HEALTH_BEDS),0) MHB,nvl(SUM(ICUSCU_BEDS),0) ICU , nvl(SUM(PCU_BEDS),0) PCU, nvl(SUM(NEWBORN_BEDS),0) NB,(select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0)" +
                      " Days from bmw.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') OA,");
                  sb.Append(" (select nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from bmw.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') OP," +
                        "(select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=8 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') OO,(select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=13 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') OT,(select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=15 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') OL,(select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=12 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') OM,");
                  sb.Append(" (select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=7 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') ONB,(select nvl(sum(CW.PATIENTS_REMAINING),0) + nvl(SUM(CW.ONE_DAY_PATIENTS),0) OI " +
                      "from bmw.GARRALIN_WARD_DEFINITION WD, bmw.CENSUS_DATE_9009016_2c9009016_21 CW, BMW.Ward_Location WL, BMW.MEdical_Center_Division MCD where WL.division=MCD.IEN and WD.WARD_NAME=WL.IEN and MCD.INSTITUTION_FILE_POINTER='"+escapedFacilityId+"' and CW.ADT_CENSUSWARD=WD.WARD_NAME and WD.ICUSCU_WARD=1 and CW.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') OICU,(select nvl(sum(CW.PATIENTS_REMAINING),0) + nvl(SUM(CW.ONE_DAY_PATIENTS),0) OP from bmw.GARRALIN_WARD_DEFINITION WD, bmw.CENSUS_DATE_9009016_2c9009016_21 CW, BMW.Ward_Location WL, BMW.MEdical_Center_Division MCD where WL.division=MCD.IEN and WD.WARD_NAME=WL.IEN and MCD.INSTITUTION_FILE_POINTER='"+escapedFacilityId+"' and CW.ADT_CENSUSWARD=WD.WARD_NAME and WD.PROGRESSIVE_CARE_UNIT=1 and CW.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "') OPCU");
                  // The ward rows come from ward definitions joined to ward locations and
                  // divisions, limited to divisions whose institution pointer equals the escaped
                  // facility id.
                  sb.Append(" from BMW.GARRALIN_WARD_DEFINITION IW, BMW.Ward_Location WL, BMW.MEdical_Center_Division MCD where WL.division=MCD.IEN and IW.WARD_NAME=WL.IEN and MCD.INSTITUTION_FILE_POINTER='" + escapedFacilityId + "')) SBEDS,");


                  // SDays adds the single Days value of each union branch, giving the occupied
                  // days across all listed specialty groups. This is the 600 in the TOC example.
                  sb.Append(" (select sum(Days) SDays from (");
                  sb.Append("select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "'");
                  // union all is needed because a plain union would drop a branch whose Days
                  // equals another branch's value. With two groups both at 120, SDays would then
                  // lose 120.
                  sb.Append(" union all ");
                  // The first two branches cover adults and then children for the long specialty
                  // list. The remaining branches cover all ages for specialties 8, 13, 15 and 12.
                  sb.Append("select nvl(SUM(CD.PEDS_REMAINING) + SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY in (1,2,3,4,5,6,9,10,11,14,16,17,18,19,20,22,23) and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "'");
                  sb.Append(" union all ");
                  sb.Append("select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=8 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "'");
                  sb.Append(" union all ");
                  sb.Append("select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=13 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "'");
                  sb.Append(" union all ");
                  sb.Append("select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=15 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "'");
                  sb.Append(" union all ");
                  sb.Append("select nvl(SUM(CD.ADULTS_REMAINING),0) + nvl(SUM(CD.ADULT_ONE_DAY_PATIENTS),0) + nvl(SUM(CD.PEDS_REMAINING),0) + nvl(SUM(CD.PEDS_ONE_DAY_PATIENTS),0) Days from BMW.CENSUS_DATE_9009016_6c9009016_61 CD where CD.ADT_CENSUSTREATING_SPECIALTY=12 and CD.CENSUS_DATE between '" + fromDate.ToString("yyyy-MM-dd") + "' and '" +
                        toDate.ToString("yyyy-MM-dd") + "')) SDays)");

                  // The session's connection is cast to CacheADOConnection, and a connection of
                  // another type throws InvalidCastException here. The adapter receives the
                  // finished SQL text with no parameters.
                  return new CacheDataAdapter(sb.ToString(), (CacheADOConnection)(con));
              }


          }
    }
}
