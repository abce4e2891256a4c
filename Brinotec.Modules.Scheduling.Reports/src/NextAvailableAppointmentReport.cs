/*
 * Lists, for each chosen clinic, the date and number of days of the third next available
 * appointment. The rows come from ClientModels.GetClientModels, whose clinics, serverId and
 * facilityId arguments are bound to report parameters.
 */
using Brinotec.Common.Reports;
using Telerik.Reporting;

namespace Brinotec.Modules.Scheduling.Reports
{
    /// <summary>
    /// The third next available appointment of each chosen clinic, from ClientModels.
    /// </summary>
    public class NextAvailableAppointmentReport : ListReport
    {
        public NextAvailableAppointmentReport()
            : base(typeof(UtilityFunctions), "Third Next Available Appointment Report", typeof(ClientModels), "GetClientModels", "ClinicName", "Date", "NumberOfDays")
        {
            // rpServerId has no default value.
            AddParameter("rpServerId", ReportParameterType.String, null);
            ReportParameters.Add(AppointmentsReport.ClinicsParameter());
            Bind("clinics", typeof(object), "= Parameters.rpClinics.Value");
            Bind("serverId", typeof(string), "= Parameters.rpServerId.Value");
            Bind("facilityId", typeof(string), "= Parameters.rpFacilityId.Value");
        }
    }
}
