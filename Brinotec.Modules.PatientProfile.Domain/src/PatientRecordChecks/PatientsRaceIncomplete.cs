using System;
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Common.Services;
using Brinotec.Infrastructure;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    /// <summary>
    /// Patients Race is not specified and is required.
    /// </summary>
    public class PatientsRaceIncomplete : IPatientRecordCheck
    {
        private readonly PatientRecordDataProvider patientRecordChecks;
        private readonly ISiteParameters siteParameters;

        public PatientsRaceIncomplete(PatientRecordDataProvider patientRecordChecks, ISiteParameters siteParameters)
        {
            this.patientRecordChecks = patientRecordChecks;
            this.siteParameters = siteParameters;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get
            {
                yield return "052";
            }
        }

        /// <summary>
        /// Returns at most one notification, code "052". Inactive records always yield an empty
        /// list, whatever their race data.
        /// </summary>
        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, DateTime updatedOn)
        {
            var errors = new List<ErrorWarningNotification>();
            var mandatoryFieldsSite = siteParameters.GetSiteParameters("VA PATIENT");

            // A missing "VA PATIENT" parameter set counts as race not required, so the check still
            // runs but reports only a warning.
            var isRaceRequired = mandatoryFieldsSite != null && mandatoryFieldsSite["RACE"].Required;

            // The same code is raised either way; only the status differs: ERROR when the
            // site requires race, WARNING otherwise.
            var notification = new ErrorWarningNotification("052", Region, isRaceRequired ? RecordNotificationStatus.ERROR : RecordNotificationStatus.WARNING);

            var patient = patientRecordChecks.GetPatient(patientId);

            // If the patient row is active and the patient row does not see a racial information filled.
            if (recordIsActive)
            {
                // A null collection and an empty one are treated alike as no race entered.
                if (patient.RaceInformations == null || patient.RaceInformations.Count == 0)
                {
                    errors.Add(notification);
                }
            }
            return errors;
        }
    }
}
