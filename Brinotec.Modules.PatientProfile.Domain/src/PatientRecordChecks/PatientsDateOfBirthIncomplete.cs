/*
 * Flags an unset date of birth with error 007 for records that are both active and eligible,
 * returning an empty list otherwise. The patient comes from the data provider on every call, and
 * only an exact match with the minimum date fails, so any other date, however implausible, passes.
 * updatedOn is not read.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    /// <summary>
    /// Raises error 007 when the date of birth holds DateTime.MinValue, the value this check treats
    /// as unset.
    /// </summary>
    public class PatientsDateOfBirthIncomplete : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;

        public PatientsDateOfBirthIncomplete(PatientRecordDataProvider patientRecordChecks)
        {
            this.patientRecordChecks = patientRecordChecks;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get { yield return "007"; }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            Patient patient = patientRecordChecks.GetPatient(patientId);
            // DATE OF BIRTH - 007
            if (recordIsActive && eligible)
            {
                // Demographics is not null-checked here, unlike the other demographic checks.
                if (patient.Demographics.DateOfBirth == DateTime.MinValue)
                {
                    // Because the comparison is exact, a value even one tick after
                    // DateTime.MinValue is accepted and raises nothing, and at most one entry is
                    // ever added.
                    notifications.Add(new ErrorWarningNotification("007", Region, RecordNotificationStatus.ERROR));
                }
            }

            return notifications;
        }
    }
}
