/*
 * Raises "PRO" errors for an active patient whose eligibility status or beneficiary is missing,
 * and, for native patients, whose tribe or blood quantum is missing. Verify loads the patient only
 * when the record is active. It then runs each private check in turn against one list, so
 * notifications appear in the order 055, 054, 056, 057. The eligible flag and updatedOn are
 * ignored.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    public class PatientInformationMissing : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;

        public PatientInformationMissing(PatientRecordDataProvider patientRecordChecks)
        {
            this.patientRecordChecks = patientRecordChecks;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get { return new List<string>(); }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            if (recordIsActive)
            {
                Patient patient = patientRecordChecks.GetPatient(patientId);

                VerifyEligibility(patient, notifications);
                VerifyBeneficiary(patient, notifications);
                
                // Tribe and quantum are checked only when IsNative returns true; otherwise at most
                // 055 and 054 can be raised.
                if (patient.IsNative())
                {
                    VerifyTribe(patient, notifications);
                    VerifyIndianQuantum(patient, notifications);

                }
            }
            return notifications;
        }

        private void VerifyIndianQuantum(Patient patient, List<ErrorWarningNotification> notifications)
        {
            // A membership with a null or empty IndianBloodQuantum string counts as missing, as
            // does having no membership at all.
            if (patient.TribalMembership == null || string.IsNullOrEmpty(patient.TribalMembership.IndianBloodQuantum))
            {
                notifications.Add(new ErrorWarningNotification("057", Region, RecordNotificationStatus.ERROR));
            }
        }

        private void VerifyTribe(Patient patient, List<ErrorWarningNotification> notifications)
        {
            // A native patient without any TribalMembership gets both 056 and 057.
            if (patient.TribalMembership == null || patient.TribalMembership.Tribe == null)
            {
                notifications.Add(new ErrorWarningNotification("056", Region, RecordNotificationStatus.ERROR));
            }
        }

        private void VerifyBeneficiary(Patient patient, List<ErrorWarningNotification> notifications)
        {
            // When Demographics is null, no 054 is raised, since there is no Beneficiary to test.
            if (patient.Demographics != null && patient.Demographics.Beneficiary == null)
            {
                notifications.Add(new ErrorWarningNotification("054", Region, RecordNotificationStatus.ERROR));
            }
        }

        private void VerifyEligibility(Patient patient, List<ErrorWarningNotification> notifications)
        {
            // 055 depends only on EligibilityStatus being null, not on the eligible argument
            // passed to Verify.
            if (patient.EligibilityStatus == null)
            {
                notifications.Add(new ErrorWarningNotification("055", Region, RecordNotificationStatus.ERROR));
            }
        }
    }
}
