/*
 * Warns with code 040 about incomplete homeless status for an active, eligible patient, but only
 * when the registration parameters enable DisplayHomless. The data provider supplies both the
 * patient and the parameters, and falls back to defaults when the facility has none.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    public class PatientsHomelessInformationIncomplete : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;

        public PatientsHomelessInformationIncomplete(PatientRecordDataProvider patientRecordChecks)
        {
            this.patientRecordChecks = patientRecordChecks;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get { yield return "040"; }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            Patient patient = patientRecordChecks.GetPatient(patientId);
            // The parameters are fetched on every call, before the flags are tested.
            RegistrationParameters registrationParameters = patientRecordChecks.GetRegistrationParameters();

            if (recordIsActive && eligible && registrationParameters.DisplayHomless)
            {
                var error = new ErrorWarningNotification("040", Region, RecordNotificationStatus.WARNING);
                
                HomelessStatusQuestion homelessStatus = patient.GetEffectiveHomelessStatus();

                // No effective status, or one with a null HomelessStatus, counts as unanswered.
                if (homelessStatus == null || homelessStatus.HomelessStatus == null)
                {
                    notifications.Add(error);
                }
                else if (homelessStatus.HomelessStatus.Name == "YES" && homelessStatus.HomelessType == null)
                {
                    // A "YES" answer also needs a HomelessType. For example, Name "YES" with no
                    // type raises 040, while any other name is accepted without a type. The string
                    // comparison is exact and case-sensitive.
                    notifications.Add(error);
                }
            }

            return notifications;
        }
    }
}
