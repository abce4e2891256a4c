/*
 * Flags incomplete employer details for an active, eligible patient who is employed, producing
 * warnings in the "PRO" region. Verify loads the patient through the shared data provider.
 * VerifyEmployer and VerifyEmployerAddress then append to one list that Verify creates on each
 * call.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    public class EmployerInformationIncomplete : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;

        public EmployerInformationIncomplete(PatientRecordDataProvider patientRecordChecks)
        {
            this.patientRecordChecks = patientRecordChecks;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        /// <summary>
        /// Lists the two codes this check can emit: 002 for a missing employer and 102 for an
        /// employer whose address is incomplete.
        /// </summary>
        public IEnumerable<string> ErrorCodes
        {
            get { 
                yield return "102";
                yield return "002";
            }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            // EMPLOYER INFORMATION INCOMPLETE - 002 - WORKFLOW - GIVEN
            if (recordIsActive && eligible)
            {
                // The patient is loaded only inside the guard, so an inactive or ineligible record
                // returns an empty list without a repository read.
                Patient patient = patientRecordChecks.GetPatient(patientId);

                VerifyEmployer(patient, notifications);

            }
            return notifications;
        }

        private void VerifyEmployer(Patient patient, List<ErrorWarningNotification> notifications)
        {
            if (patient.Demographics != null && (patient.IsEmployed()))
            {
                if (patient.Demographics.Employer == null)
                {
                    notifications.Add(new ErrorWarningNotification("002", Region,
                        RecordNotificationStatus.WARNING));
                }

                // This runs even after 002 was added, but its own null check on Employer then adds
                // nothing, so a patient gets 002 or 102 and never both.
                VerifyEmployerAddress(patient, notifications);
            }
        }

        private void VerifyEmployerAddress(Patient patient, List<ErrorWarningNotification> notifications)
        {
            // Repeats the Demographics and IsEmployed tests rather than relying on
            // VerifyEmployer's guard; 102 needs an employer to be present and its
            // IsAddressComplete to return false.
            if (patient.Demographics != null &&
                patient.Demographics.Employer != null &&
                patient.IsEmployed() &&
                !patient.Demographics.Employer.IsAddressComplete())
            {
                notifications.Add(new ErrorWarningNotification("102", Region,
                    RecordNotificationStatus.WARNING));
            }
        }
    }
}
