using System.Data;
using Brinotec.Common.Reports;
using Telerik.Reporting;

namespace Brinotec.Modules.Scheduling.Reports
{
    /// <summary>
    /// The batch print of appointment letters offered in the report list: the appointment letters report, for the
    /// letter type and the appointments of the user's clinics chosen in its parameters.
    /// </summary>
    public class PrintLettersReport : PrintApptLettersReport
    {
        public PrintLettersReport()
        {
            Offer(ReportParameters["rpLetterType"], "GetLetterTypes", "= Fields.Name");
            var appointments = Offer(ReportParameters["rpAppointments"], "GetClinicAppointments",
                                     "= Fields.ClinicName + ' ' + Brinotec.Modules.Scheduling.Reports.UtilityFunctions.ConvertToDate(Fields.AppointmentDate)" +
                                     " + ' ' + Brinotec.Modules.Scheduling.Reports.UtilityFunctions.ConvertPatientName(Fields.PatientName)");
            appointments.Parameters.Add(new ObjectDataSourceParameter("userId", typeof(string), "= Parameters.rpUserId.Value"));
            appointments.Parameters.Add(new ObjectDataSourceParameter("facilityId", typeof(string), "= Parameters.rpFacilityId.Value"));
            ReportParameters["rpPatientHrn"].Value = string.Empty;
        }

        /// <summary>
        /// Shows the parameter to the user with the rows of the data method as its values (Fields.ID), labelled by the
        /// display expression.
        /// </summary>
        private static ObjectDataSource Offer(ReportParameter parameter, string dataMember, string displayMember)
        {
            var dataSource = new ObjectDataSource { Name = dataMember + "DS", DataSource = typeof(PrintLettersReport), DataMember = dataMember };
            parameter.Visible = true;
            parameter.AvailableValues.DataSource = dataSource;
            parameter.AvailableValues.DisplayMember = displayMember;
            parameter.AvailableValues.ValueMember = "= Fields.ID";
            return dataSource;
        }

        /// <summary>
        /// The four letter types the report prints (see GetAppointments).
        /// </summary>
        public static IDataAdapter GetLetterTypes()
        {
            return ListReport.Select(ReportsContainerProvider.Instance.GetUnitOfWork(),
                                     "select CODE as ID, CODE_NAME as Name from BMW.LETTER_TYPE where CODE in (?,?,?,?)",
                                     new object[] { "P", "N", "C", "A" });
        }

        /// <summary>
        /// The appointments (row ids) of the clinics the user works in at the facility, by clinic and time.
        /// </summary>
        public static IDataAdapter GetClinicAppointments(string userId, string facilityId)
        {
            return ListReport.Select(ReportsContainerProvider.Instance.GetUnitOfWork(),
                                     "select RowId as ID, (select Name from BMW.hospital_location where IEN = CLINIC) as ClinicName, APPOINTMENT_DATE_TIME as AppointmentDate, " +
                                     "(select Name from BMW.Va_Patient where IEN = PATIENT) as PatientName from BMW_BSF_VW.BSDX_APPOINTMENT_VIEW where CLINIC in " +
                                     "(select res.Hospital_location from BMW.BSDX_RESOURCE_USER as usr join BMW.BSDX_RESOURCE as res on usr.RESOURCENAME = res.IEN" +
                                     " where usr.USERNAME = ? and (select institution from BMW.hospital_location where IEN = res.HOSPITAL_LOCATION) = ?)" +
                                     " order by CLINIC, APPOINTMENT_DATE_TIME",
                                     new object[] { userId, facilityId });
        }
    }
}
