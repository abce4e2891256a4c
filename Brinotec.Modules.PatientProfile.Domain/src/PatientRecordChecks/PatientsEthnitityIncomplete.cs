/*
 * Checks ethnicity information for an active, eligible patient and emits code 038 when it is
 * absent or its first entry lacks a collection method. Severity comes from site parameters: ERROR
 * when the "VA PATIENT" group marks "ETHNICITY INFORMATION" as required, otherwise WARNING. Site
 * parameters and the patient are read before the flags are tested.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using System.Linq;
using Brinotec.Common.Services;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    public class PatientsEthnitityIncomplete : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;
        readonly ISiteParameters siteParameters;

        public PatientsEthnitityIncomplete(PatientRecordDataProvider patientRecordChecks, ISiteParameters siteParameters)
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
            get { yield return "038"; }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>(); 
            
            var mandatoryErrorSite = siteParameters.GetSiteParameters("VA PATIENT");
            // A missing parameter group yields a WARNING.
            bool isMandatory = mandatoryErrorSite != null &&
                                  mandatoryErrorSite["ETHNICITY INFORMATION"].Required;

            Patient patient = patientRecordChecks.GetPatient(patientId);

            if (recordIsActive && eligible)
            {
                var ethnicityInfo = patient.EthnicityInformations;

                // Built once; at most one of the two branches below adds it.
                var ethnicityErrorWarning = new ErrorWarningNotification("038", Region,
                    isMandatory ? RecordNotificationStatus.ERROR : RecordNotificationStatus.WARNING);
                // A null collection and an empty one are treated alike.
                if (ethnicityInfo == null || !ethnicityInfo.Any())
                {
                    notifications.Add(ethnicityErrorWarning);
                }
                else
                {
                    // Only the first entry is examined. For example, a first entry without a
                    // collection method raises 038 even if the second entry has one.
                    if (null == ethnicityInfo[0].EthnicityCollectionMethod)
                    {
                        notifications.Add(ethnicityErrorWarning);
                    }
                }
            } 

            return notifications;
        }
    }
}
