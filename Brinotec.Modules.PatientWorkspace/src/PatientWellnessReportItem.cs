/*
 * Describes the patient wellness handout report entry. It has a fixed display name and the
 * assembly-qualified type name of the patient profile report class to load. Its settable
 * sub-report list stays null until something assigns it.
 */
using System.Collections.ObjectModel;
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.PatientWorkspace
{
    public class PatientWellnessReportItem : IPatientReportItem
    {
        #region IPatientReportItem Members

        public string Name
        {
            get { return "Patient Wellness Handout"; }
        }

        public string ReportName
        {
            get { return "Brinotec.Modules.PatientProfile.Reports.PatientWellnessHandout, Brinotec.Modules.PatientProfile.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"; }
        }

        public ObservableCollection<SubReportItem> SubReportItems { get; set; }

        #endregion
    }
}
