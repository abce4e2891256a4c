using System;
using Telerik.Reporting;

namespace Brinotec.Modules.Scheduling.Reports
{
    /// <summary>
    /// The no-show (N, NA) and cancelled (C, CA, PC, PCA) appointments of the chosen clinics from the start date
    /// through the end date.
    /// </summary>
    public class NoShowCancelReport : AppointmentsReport
    {
        public NoShowCancelReport()
            : base("Cancel/No-Show Appointments Report", typeof(AppointmentsReport), "GetAppointments")
        {
            AddParameter("rpStartDate", ReportParameterType.DateTime, "= Now()", true);
            AddParameter("rpEndDate", ReportParameterType.DateTime, "= Now()", true);
            Bind("clinics", typeof(object), "= Parameters.rpClinics.Value");
            Bind("fromDate", typeof(DateTime), "= Parameters.rpStartDate.Value");
            Bind("toDate", typeof(DateTime), "= Parameters.rpEndDate.Value");
            Bind("statuses", typeof(string), "N,NA,C,CA,PC,PCA");
        }
    }
}
