/*
 * Raises error 006 for an active, eligible patient who has no address or whose address fails its
 * IsComplete check. The patient is loaded on every call, before the flags are tested.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    public class PatientsAddressIncomplete : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;

        public PatientsAddressIncomplete(PatientRecordDataProvider patientRecordChecks)
        {
            this.patientRecordChecks = patientRecordChecks;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            // Lists only 006, the one code Verify can emit.
            get { yield return "006"; }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();


            Patient patient = patientRecordChecks.GetPatient(patientId);
            // ADDRESS - 006 
            if (recordIsActive && eligible)
            {
                // A null address and an incomplete one produce the same single ERROR, so the list
                // holds at most one item.
                if (patient.Address == null || !patient.Address.IsComplete())
                {
                    notifications.Add(new ErrorWarningNotification("006", Region, RecordNotificationStatus.ERROR));
                }
            }

            return notifications;
        }
    }
}
