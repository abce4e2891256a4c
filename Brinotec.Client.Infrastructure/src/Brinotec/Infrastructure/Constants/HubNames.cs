/*
 * Holds five const hub names, each value equal to its member name; being const, the strings are
 * copied into calling assemblies at compile time.
 */
namespace Brinotec.Infrastructure.Constants
{
    public class HubNames
    {
        public const string AppointmentsHub = "AppointmentsHub";
        public const string InpatientAdmissionsHub = "InpatientAdmissionsHub";
        public const string AccessBlockHub = "AccessBlockHub";
        public const string PatientsHub = "PatientsHub";
        public const string WardConfigurationHub = "WardConfigurationHub";
    }
}
