/*
 * Raises warning 008 when an active record lacks demographics or a marital status within them, and
 * returns an empty list otherwise. The patient is loaded from the data provider on every call, and
 * updatedOn is ignored. The null test on Demographics comes first, so MaritalStatus is never read
 * from a missing object.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    /// <summary>
    /// Warns with 008 for a missing marital status on an active record, whatever its eligibility.
    /// </summary>
    public class PatientsMaritalStatusIncomplete : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;

        public PatientsMaritalStatusIncomplete(PatientRecordDataProvider patientRecordChecks)
        {
            this.patientRecordChecks = patientRecordChecks;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get { yield return "008"; }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            Patient patient = patientRecordChecks.GetPatient(patientId);
            if (recordIsActive)
            {
                if (patient.Demographics == null || patient.Demographics.MaritalStatus == null)
                {
                    // Added as a WARNING, not an error, and at most once per call.
                    notifications.Add(new ErrorWarningNotification("008", Region, RecordNotificationStatus.WARNING));
                }
            }

            return notifications;
        }
    }
}
