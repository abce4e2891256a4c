/*
 * Holds hub name constants whose values equal their field names, letting callers share one
 * spelling instead of repeating string literals.
 */
namespace Brinotec.Infrastructure.Constants
{
    /// <summary>
    /// Common hub names
    /// </summary>
    public class HubNames
    {
        public const string AppointmentsHub = "AppointmentsHub";
        public const string InpatientAdmissionsHub = "InpatientAdmissionsHub";
        public const string AccessBlockHub = "AccessBlockHub";
        public const string PatientsHub = "PatientsHub";
        public const string WardConfigurationHub = "WardConfigurationHub";
    }
}
