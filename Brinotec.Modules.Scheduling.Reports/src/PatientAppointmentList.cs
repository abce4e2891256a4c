/*
 * Lists one patient's appointments from today onward in time order, for a report keyed by the
 * PatientId parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Brinotec.Common.Reports;
using Brinotec.Infrastructure.Util;
using Telerik.Reporting;

namespace Brinotec.Modules.Scheduling.Reports
{
    /// <summary>
    /// The future appointment list of one patient: the appointments from today on, by time.
    /// </summary>
    public class PatientAppointmentList : ListReport
    {
        public PatientAppointmentList()
            : base(typeof(UtilityFunctions), "Future Appointment List", typeof(PatientAppointmentList), "GetFutureAppointments", "PatientName", "ClinicName", "AppointmentDate", "Length", "Status")
        {
            // Only PatientId feeds the query; PatientName and PatientHrcn are declared as
            // parameters but are not bound to GetFutureAppointments.
            AddParameter("PatientId", ReportParameterType.String, null);
            AddParameter("PatientName", ReportParameterType.String, null);
            AddParameter("PatientHrcn", ReportParameterType.String, null);
            Bind("patientId", typeof(string), "= Parameters.PatientId.Value");
        }

        public static IDataAdapter GetFutureAppointments(string patientId)
        {
            // The values fill the ? markers in order: first the patient, then today at midnight as
            // converted by ToInternal.
            var values = new List<object> { patientId, DateTime.Today.ToInternal() };
            return Select(ReportsContainerProvider.Instance.GetUnitOfWork(), "select " + AppointmentsReport.Columns + " from BMW_BSF_VW.BSDX_APPOINTMENT_VIEW where PATIENT = ? and APPOINTMENT_DATE_TIME >= ?" +
                          " order by APPOINTMENT_DATE_TIME", values);
        }
    }
}
