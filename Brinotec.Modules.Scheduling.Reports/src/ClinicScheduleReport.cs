using System;
using Telerik.Reporting;

namespace Brinotec.Modules.Scheduling.Reports
{
    /// <summary>
    /// The day's schedule of the chosen clinics: their appointments on one date, by clinic and time.
    /// </summary>
    public class ClinicScheduleReport : AppointmentsReport
    {
        public ClinicScheduleReport()
            : base("Clinic Schedule Report", typeof(AppointmentsReport), "GetAppointments")
        {
            AddParameter("rpDate", ReportParameterType.DateTime, "= Now()", true);
            Bind("clinics", typeof(object), "= Parameters.rpClinics.Value");
            Bind("fromDate", typeof(DateTime), "= Parameters.rpDate.Value");
            Bind("toDate", typeof(DateTime), "= Parameters.rpDate.Value");
        }
    }
}
