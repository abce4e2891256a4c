/*
 * Checks one patient's migrant worker answer and returns at most one 039 warning. The patient and
 * the registration parameters are fetched on every call, and the check only runs when the record
 * is active and eligible and DisplayMigrantWorker is set. The answer examined is the one
 * GetEffectiveMigrantStatus picks.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    /// <summary>
    /// Raises warning 039 for missing migrant status, or for a YES status with no migrant type,
    /// when the site displays the migrant worker section.
    /// </summary>
    public class PatientsMigrantInformationIncomplete : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;

        public PatientsMigrantInformationIncomplete(PatientRecordDataProvider patientRecordChecks)
        {
            this.patientRecordChecks = patientRecordChecks;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get { yield return "039";}
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            Patient patient = patientRecordChecks.GetPatient(patientId);
            // Fetched before the flags are tested, so this lookup happens even for inactive or
            // ineligible records.
            RegistrationParameters registrationParameters = patientRecordChecks.GetRegistrationParameters();

            if (recordIsActive && eligible && registrationParameters.DisplayMigrantWorker)
            {
                var error = new ErrorWarningNotification("039", Region, RecordNotificationStatus.WARNING);
                
                MigrantWorkerQuestion migrantStatus = patient.GetEffectiveMigrantStatus();

                // A missing answer and an answer with no status are treated alike and get the same
                // warning.
                if (migrantStatus == null || migrantStatus.MigrantWorkerStatus == null)
                {
                    notifications.Add(error);
                }
                else if (migrantStatus.MigrantWorkerStatus.Name == "YES" && migrantStatus.MigrantWorkerType == null)
                {
                    // Only the exact status name YES requires a type, and any other name passes
                    // with or without one.
                    notifications.Add(error);
                }
            }

            return notifications;
        }
    }
}
