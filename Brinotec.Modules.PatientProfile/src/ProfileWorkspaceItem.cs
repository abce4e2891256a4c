/*
 * Describes the Profile entry of the patient workspace as fixed values, in the same region as the
 * Patient Flags entry.
 */
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.PatientProfile
{
    public class ProfileWorkspaceItem : IPatientWorkspaceItem
    { 
        public string NavigationView { get { return "PatientProfileView"; } }
        public int SortOrder { get { return 1; } }
        public string Name { get { return "Profile";} }
        public string SubNavigationRegion { get { return "PatientProfileRegion"; } }
        /// <summary>
        /// Null instead of a rule name, so anything reading Rule must handle null.
        /// </summary>
        public string Rule { get { return null; } }
    }
}
