/*
 * Decides whether one patient's effective language entry has a usable preferred language,
 * returning at most one 042 notification. The site's PATIENT parameters are read on every call to
 * pick error or warning status. Then, for an active and eligible record only, the entry from
 * GetEffectiveLanguageEntry is compared by language ID against its primary language and its other
 * languages spoken.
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
    /// <summary>
    /// Raises 042 when the preferred language is missing or matches neither the primary language
    /// nor any other language spoken.
    /// </summary>
    public class PatientLanguagePreferredLanguageMissing : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;
        readonly ISiteParameters siteParameters;

        public PatientLanguagePreferredLanguageMissing(PatientRecordDataProvider patientRecordChecks, ISiteParameters siteParameters)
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
            get { yield return "042"; }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            Patient patient = patientRecordChecks.GetPatient(patientId);

            var mandatoryErrorSite = siteParameters.GetSiteParameters("PATIENT");
            // The PREFERRED LANGUAGE setting decides between error and warning; with no PATIENT
            // parameters it is a warning.
            bool isMandatory = mandatoryErrorSite != null &&
                                  mandatoryErrorSite["PREFERRED LANGUAGE"].Required;

            // Built once before the flags are tested and shared by both adding branches, so every
            // 042 from this check carries the same status.
            var error = new ErrorWarningNotification("042", Region,
                    isMandatory ? RecordNotificationStatus.ERROR : RecordNotificationStatus.WARNING);

            if (recordIsActive && eligible)
            {
                PatientLanguagesEntry languageEntry = patient.GetEffectiveLanguageEntry();

                if (languageEntry == null || languageEntry.PreferredLanguage == null)
                {
                    notifications.Add(error);
                }
                else if ((languageEntry.PrimaryLanguage == null || languageEntry.PrimaryLanguage.ID != languageEntry.PreferredLanguage.ID) && languageEntry.OtherLanguagesSpoken.All(x => x.OtherLanguage.ID != languageEntry.PreferredLanguage.ID))
                {
                    // Reached when the preferred ID matches neither the primary language ID nor
                    // any OtherLanguage ID. For example, preferred 5 with primary 7 and others 3
                    // and 9 gives 042, while others 3 and 5 give nothing. With no other languages
                    // listed, All returns true, so a mismatch with the primary alone is enough,
                    // and a null primary counts as a mismatch.
                    notifications.Add(error);
                }
            }
            return notifications;
        }
    }
}
