using System;
using System.Collections.Generic;
using System.Data;
using Brinotec.Common.Reports;
using Brinotec.Infrastructure.Util;
using Telerik.Reporting;

namespace Brinotec.Modules.Scheduling.Reports
{
    /// <summary>
    /// The appointments of the chosen clinics from the start date through the end date, by clinic and time.
    /// </summary>
    public class AppointmentsReport : ListReport
    {
        internal const string Columns = "(select Name from BMW.hospital_location where IEN = CLINIC) as ClinicName, APPOINTMENT_DATE_TIME as AppointmentDate, " +
                                        "(select Name from BMW.Va_Patient where IEN = PATIENT) as PatientName, LENGTH_OF_APPT as Length, STATUS as Status";

        public AppointmentsReport()
            : this("Appointments Report", typeof(AppointmentsReport), "GetAppointments")
        {
            AddParameter("rpStartDate", ReportParameterType.DateTime, "= Now()", true);
            AddParameter("rpEndDate", ReportParameterType.DateTime, "= Now()", true);
            Bind("clinics", typeof(object), "= Parameters.rpClinics.Value");
            Bind("fromDate", typeof(DateTime), "= Parameters.rpStartDate.Value");
            Bind("toDate", typeof(DateTime), "= Parameters.rpEndDate.Value");
        }

        protected AppointmentsReport(string name, Type dataType, string dataMember)
            : base(typeof(UtilityFunctions), name, dataType, dataMember, "ClinicName", "AppointmentDate", "PatientName", "Length", "Status")
        {
            ReportParameters.Add(ClinicsParameter());
        }

        /// <summary>
        /// The multi-value rpClinics parameter of the scheduling reports, offering the clinics the user works in at the
        /// facility; all of them by default.
        /// </summary>
        internal static ReportParameter ClinicsParameter()
        {
            var clinics = new ReportParameter { Name = "rpClinics", Text = "rpClinics", Type = ReportParameterType.String, Value = "= AllValues(Fields.ID)",
                                                Visible = true, AllowNull = true, MultiValue = true };
            var clinicsDataSource = new ObjectDataSource { Name = "ClinicsDS", DataSource = typeof(ReportsContainerProvider), DataMember = "GetClinics" };
            clinicsDataSource.Parameters.Add(new ObjectDataSourceParameter("userId", typeof(string), "= Parameters.rpUserId.Value"));
            clinicsDataSource.Parameters.Add(new ObjectDataSourceParameter("facilityId", typeof(string), "= Parameters.rpFacilityId.Value"));
            clinics.AvailableValues.DataSource = clinicsDataSource;
            clinics.AvailableValues.DisplayMember = "= Fields.Name";
            clinics.AvailableValues.ValueMember = "= Fields.ID";
            return clinics;
        }

        /// <summary>
        /// The appointments of the clinics (ids) from the first day through the last, only those whose status is one of
        /// the comma-separated statuses when these are given. Appointment times are stored internal dates.
        /// </summary>
        public static IDataAdapter GetAppointments(object clinics, DateTime fromDate, DateTime toDate, string statuses = null)
        {
            return SelectAppointments(Columns, "", " order by CLINIC, APPOINTMENT_DATE_TIME", clinics, fromDate, toDate, statuses);
        }

        internal static IDataAdapter SelectAppointments(string columns, string groupBy, string orderBy, object clinics, DateTime fromDate, DateTime toDate, string statuses = null)
        {
            var values = new List<object> { fromDate.Date.ToInternal(), toDate.Date.AddDays(1).ToInternal() };
            var query = "select " + columns + " from BMW_BSF_VW.BSDX_APPOINTMENT_VIEW where APPOINTMENT_DATE_TIME >= ? and APPOINTMENT_DATE_TIME < ?" +
                        " and CLINIC in (" + Markers(values, clinics) + ")";
            if (!string.IsNullOrEmpty(statuses))
            {
                query += " and STATUS in (" + Markers(values, statuses.Split(',')) + ")";
            }
            return Select(ReportsContainerProvider.Instance.GetUnitOfWork(), query + groupBy + orderBy, values);
        }
    }
}
