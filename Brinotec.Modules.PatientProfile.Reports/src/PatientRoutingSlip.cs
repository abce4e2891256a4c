/*
 * Lists a patient's appointments for the current day, ordered by time, for a routing slip report.
 * The constructor declares PatientId, PatientName and PatientHrcn, but only PatientId is bound to
 * GetRoutingSlip. GetRoutingSlip returns an adapter over a parameterised query and leaves the fill
 * to the base report.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Brinotec.Common.Reports;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.PatientInsurance.Reports;
using Telerik.Reporting;

namespace Brinotec.Modules.PatientProfile.Reports
{
    /// <summary>
    /// The routing slip of a patient: the clinics the patient has appointments in today, by time.
    /// </summary>
    public class PatientRoutingSlip : ListReport
    {
        public PatientRoutingSlip()
            : base(typeof(ProfileUserFunctions), "Patient Routing Slip", typeof(PatientRoutingSlip), "GetRoutingSlip", "ClinicName", "AppointmentDate", "Length", "PurposeOfVisit")
        {
            AddParameter("PatientId", ReportParameterType.String, null);
            AddParameter("PatientName", ReportParameterType.String, null);
            AddParameter("PatientHrcn", ReportParameterType.String, null);
            Bind("patientId", typeof(string), "= Parameters.PatientId.Value");
        }

        public static IDataAdapter GetRoutingSlip(string patientId)
        {
            // The window runs from today's midnight up to, but excluding, tomorrow's midnight,
            // both converted with ToInternal; e.g. an appointment at 23:30 today is included and
            // one at 00:00 tomorrow is not.
            var values = new List<object> { patientId, DateTime.Today.ToInternal(), DateTime.Today.AddDays(1).ToInternal() };
            // The clinic name comes from a correlated subquery, so an appointment whose clinic has
            // no hospital_location row still appears, with a null ClinicName; values bind in the
            // order patient, start, end.
            return Select(ReportsContainerProvider.Instance.GetUnitOfWork(), "select (select Name from BMW.hospital_location where IEN = CLINIC) as ClinicName, APPOINTMENT_DATE_TIME as AppointmentDate, " +
                          "LENGTH_OF_APPT as Length, PURPOSE_OF_VISIT as PurposeOfVisit from BMW_BSF_VW.BSDX_APPOINTMENT_VIEW " +
                          "where PATIENT = ? and APPOINTMENT_DATE_TIME >= ? and APPOINTMENT_DATE_TIME < ? order by APPOINTMENT_DATE_TIME", values);
        }
    }
}
