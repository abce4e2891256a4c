/*
 * Flags a minor patient whose parents are not reported as employed, returning a single error 035
 * or an empty list. What counts as a minor or as employed is decided by the Patient methods
 * IsMinor and ParentsAreEmployed. The patient is loaded from the data provider on every call.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    /// <summary>
    /// Raises error 035 for a minor whose parents are not employed.
    /// </summary>
    public class ParentInformationMissingForMinor : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;

        public ParentInformationMissingForMinor(PatientRecordDataProvider patientRecordChecks)
        {
            this.patientRecordChecks = patientRecordChecks;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get { yield return "035"; }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            Patient patient = patientRecordChecks.GetPatient(patientId);
            // Neither recordIsActive nor eligible is read, so this check runs for inactive and
            // ineligible records too.
            if (patient.IsMinor() && !patient.ParentsAreEmployed())
            {
                // Added with ERROR status rather than a warning, and at most once, so the list
                // holds zero or one entry.
                notifications.Add(new ErrorWarningNotification("035", Region, RecordNotificationStatus.ERROR));
            }

            return notifications;
        }
    }
}
