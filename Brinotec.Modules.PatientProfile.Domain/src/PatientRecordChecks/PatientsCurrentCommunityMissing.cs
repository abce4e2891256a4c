/*
 * Raises one error, 048, when the record is active and the patient has no current community, and
 * returns an empty list otherwise. The patient is fetched from the data provider before
 * recordIsActive is tested, so an inactive record still costs a lookup, while eligible and
 * updatedOn are not read.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    /// <summary>
    /// Raises error 048 when an active record has no current community.
    /// </summary>
    public class PatientsCurrentCommunityMissing : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;

        public PatientsCurrentCommunityMissing(PatientRecordDataProvider patientRecordChecks)
        {
            this.patientRecordChecks = patientRecordChecks;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get { yield return "048"; }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            Patient patient = patientRecordChecks.GetPatient(patientId);
            // Eligibility is not checked here; any active record without a community is flagged.
            if (recordIsActive && patient.CurrentCommunity == null)
            {
                // Reported with ERROR status, and no other code is added, so the list holds zero
                // or one entry.
                notifications.Add(new ErrorWarningNotification("048", Region, RecordNotificationStatus.ERROR));
            }

            return notifications;
        }
    }
}
