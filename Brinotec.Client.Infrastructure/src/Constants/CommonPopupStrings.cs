/*
 * Supplies title and body text for two patient popups, one for a patient with no HRN at the
 * current division and one for a patient whose HRN there is inactive.
 */
namespace Brinotec.Client.Infrastructure.Constants
{
    public class CommonPopupStrings
    {
        public const string PatientDoesNotHaveHrnBody = "The selected patient is not registered at the division you are currently logged into.";
        public const string PatientDoesNotHaveHrnTitle = "Patient does not have HRN";
        public const string PatientIsInactiveBody = "The selected patient has an inactive HRN at the division you are currently logged into.";
        public const string PatientIsInactiveTitle = "Patient is inactive";
    }
}
