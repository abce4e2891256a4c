/*
 * A list report of discharges. The start date, end date and facility parameters are bound to
 * GetDischarges, which returns discharge time, patient, admission time, ward and discharge type,
 * ordered by discharge time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Brinotec.Common.Reports;
using Telerik.Reporting;

namespace Brinotec.Modules.Adt.Reports
{
    /// <summary>
    /// The discharges from the facility's wards from the start date through the end date, by discharge time.
    /// </summary>
    public class DischargesByDate : ListReport
    {
        public DischargesByDate()
            : base(typeof(UserFunctions), "Discharges by Date Report", typeof(DischargesByDate), "GetDischarges", "DischargeDate", "PatientName", "AdmissionDate", "Ward", "TypeOfDischarge")
        {
            // Both dates default to now and are shown to the user.
            AddParameter("rpStartDate", ReportParameterType.DateTime, "= Now()", true);
            AddParameter("rpEndDate", ReportParameterType.DateTime, "= Now()", true);
            Bind("facilityId", typeof(string), "= Parameters.rpFacilityId.Value");
            Bind("fromDate", typeof(DateTime), "= Parameters.rpStartDate.Value");
            Bind("toDate", typeof(DateTime), "= Parameters.rpEndDate.Value");
        }

        /// <summary>
        /// The discharge movements (transaction 3) of stays admitted to a ward of the facility.
        /// </summary>
        public static IDataAdapter GetDischarges(string facilityId, DateTime fromDate, DateTime toDate)
        {
            // The time of day is dropped from both dates, and the end is moved to the next
            // midnight. The range is half-open, so when start and end fall on the same day, every
            // discharge on that whole day is included. The order follows the ? marks: lower bound,
            // upper bound, facility.
            var values = new List<object> { fromDate.Date, toDate.Date.AddDays(1), facilityId };
            // The joins are inner joins, so a discharge whose admission has no ward, or whose ward
            // has no division, is left out. The facility is matched through the division's
            // INSTITUTION_FILE_POINTER.
            return Select(ReportsContainerProvider.Instance.GetUnitOfWork(), "select D.DATETIME as DischargeDate, P.NAME as PatientName, A.DATETIME as AdmissionDate, WL.NAME as Ward, " +
                          "(select NAME from BMW.FACILITY_MOVEMENT_TYPE where IEN = D.TYPE_OF_MOVEMENT) as TypeOfDischarge " +
                          "from BMW.PATIENT_MOVEMENT D join BMW.PATIENT_MOVEMENT A on A.IEN = D.ADMISSIONCHECKIN_MOVEMENT join BMW.Va_Patient P on P.IEN = D.PATIENT " +
                          "join BMW.Ward_Location WL on WL.IEN = A.WARD_LOCATION join BMW.MEdical_Center_Division MCD on MCD.IEN = WL.DIVISION " +
                          "where D.TRANSACTION_02 = 3 and D.DATETIME >= ? and D.DATETIME < ? and MCD.INSTITUTION_FILE_POINTER = ? order by D.DATETIME", values);
        }
    }
}
