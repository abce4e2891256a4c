/*
 * Lists appointment counts per clinic and status for the chosen clinics over a date range. The
 * constructor declares the report parameters and binds them, by name, to the arguments of
 * GetWorkLoad. The rows that method returns fill the ClinicName, Status and Appointments columns.
 */
using System;
using System.Data;
using Brinotec.Common.Reports;
using Telerik.Reporting;

namespace Brinotec.Modules.Scheduling.Reports
{
    /// <summary>
    /// The workload of the chosen clinics from the start date through the end date: the number of appointments of
    /// each clinic by status.
    /// </summary>
    public class ClinicWorkLoadReport : ListReport
    {
        public ClinicWorkLoadReport()
            : base(typeof(UtilityFunctions), "Clinic Workload Report", typeof(ClinicWorkLoadReport), "GetWorkLoad", "ClinicName", "Status", "Appointments")
        {
            ReportParameters.Add(AppointmentsReport.ClinicsParameter());
            // Both dates are required and default to now.
            AddParameter("rpStartDate", ReportParameterType.DateTime, "= Now()", true);
            AddParameter("rpEndDate", ReportParameterType.DateTime, "= Now()", true);
            Bind("clinics", typeof(object), "= Parameters.rpClinics.Value");
            Bind("fromDate", typeof(DateTime), "= Parameters.rpStartDate.Value");
            Bind("toDate", typeof(DateTime), "= Parameters.rpEndDate.Value");
        }

        public static IDataAdapter GetWorkLoad(object clinics, DateTime fromDate, DateTime toDate)
        {
            // Rows are grouped by clinic and status, so three appointments of one status and one
            // of another in the same clinic give two rows, with counts 3 and 1. The clinic name is
            // looked up by IEN.
            return AppointmentsReport.SelectAppointments("(select Name from BMW.hospital_location where IEN = CLINIC) as ClinicName, STATUS as Status, count(1) as Appointments",
                                                      " group by CLINIC, STATUS", " order by CLINIC, STATUS", clinics, fromDate, toDate, null);
        }
    }
}
