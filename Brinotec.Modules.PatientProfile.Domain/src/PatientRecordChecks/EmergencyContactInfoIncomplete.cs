/*
 * Checks one patient's emergency contact and returns at most one notification, warning 015, when
 * the record is both active and eligible and the contact is absent or its IsComplete returns
 * false. The patient is loaded through the data provider before the flags are tested, and
 * updatedOn is never read.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    /// <summary>
    /// Warns with 015 when an active, eligible record has no emergency contact or one that is not
    /// complete.
    /// </summary>
    public class EmergencyContactInfoIncomplete : IPatientRecordCheck
    {   
        readonly PatientRecordDataProvider patientRecordChecks;

        public EmergencyContactInfoIncomplete(PatientRecordDataProvider patientRecordChecks)
        {
            this.patientRecordChecks = patientRecordChecks;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get { yield return "015"; }
        }

        /// <summary>
        /// Builds a new list on each call, so results from separate calls share no state, and an
        /// untroubled record yields an empty list rather than null.
        /// </summary>
        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            // Emergency Contact  - 015 - Workflow - Given
            Patient patient = patientRecordChecks.GetPatient(patientId);
            if (recordIsActive && eligible)
            {
                // The null test comes first so IsComplete is never called on a missing contact,
                // and both cases end in the same warning.
                if (patient.EmergencyContact == null || !patient.EmergencyContact.IsComplete())
                {
                    notifications.Add(new ErrorWarningNotification("015", Region, RecordNotificationStatus.WARNING));
                }
            }
            return notifications;
        }
    }
}
