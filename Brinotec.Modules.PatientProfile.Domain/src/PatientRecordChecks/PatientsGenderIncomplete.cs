/*
 * Checks the recorded sex of an active, eligible patient. It raises error 009 when demographics or
 * sex is missing, and warning 053 when sex is present but IsUnknown returns true. The two cases
 * exclude each other, so at most one notification results.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    public class PatientsGenderIncomplete : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;

        public PatientsGenderIncomplete(PatientRecordDataProvider patientRecordChecks)
        {
            this.patientRecordChecks = patientRecordChecks;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get {
                yield return "009"; 
            }
        }   

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            // The patient is loaded before the active and eligible test, so the repository is read
            // on every call.
            Patient patient = patientRecordChecks.GetPatient(patientId);

            // SEX - 009 
            if (recordIsActive && eligible)
            {
                // A null Demographics short-circuits the test before Sex is read.
                if (patient.Demographics == null || patient.Demographics.Sex == null)
                {
                    notifications.Add(new ErrorWarningNotification("009", Region, RecordNotificationStatus.ERROR));
                }
                else if (patient.Demographics.Sex.IsUnknown())
                {
                    // This branch is reached only when Sex is non-null, so IsUnknown is never
                    // called on null.
                    notifications.Add(new ErrorWarningNotification("053", Region, RecordNotificationStatus.WARNING));
                }
            }
            
            return notifications;
        }
    }
}
