/*
 * Describes the future appointment list report entry. It has a fixed display name and the
 * assembly-qualified type name of the report class to load. Its settable list of sub-report items
 * stays null until something assigns it.
 */
using System.Collections.ObjectModel;
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.PatientWorkspace
{
    public class PatientAppointmentReportItem : IPatientReportItem
    {
        #region IPatientReportItem Members

        public string Name
        {
            get { return "Future Appointment List"; }
        }

        public string ReportName
        {
            // An assembly-qualified type name, so it must stay in step with the scheduling reports
            // assembly's namespace, class name and version.
            get { return "Brinotec.Modules.Scheduling.Reports.PatientAppointmentList, Brinotec.Modules.Scheduling.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"; }
        }

        public ObservableCollection<SubReportItem> SubReportItems { get; set; }

        #endregion
    }
}
