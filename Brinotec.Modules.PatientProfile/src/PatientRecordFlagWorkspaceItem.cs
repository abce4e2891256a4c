/*
 * Describes the Patient Flags entry of the patient workspace as fixed values: its view, region,
 * sort position and rule name.
 */
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.PatientProfile
{
    public class PatientRecordFlagWorkspaceItem : IPatientWorkspaceItem
    {
        public string Name { get { return "Patient Flags"; } }
        public string NavigationView { get { return "PatientRecordFlagView"; } }
        public int SortOrder { get { return 6; } }
        public string SubNavigationRegion { get { return "PatientProfileRegion"; } }
        /// <summary>
        /// Unlike the Profile entry, which returns null, this entry names a rule.
        /// </summary>
        public string Rule { get { return "CanViewPatientRecordFlag"; } }
    }
}
