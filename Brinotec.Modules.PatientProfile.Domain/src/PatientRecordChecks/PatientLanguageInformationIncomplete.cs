/*
 * Checks that an active, eligible patient's effective language entry is filled in, emitting code
 * 041 at most once. Site parameters decide the severity: ERROR when the "PATIENT" group marks
 * "PRIMARY LANGUAGE" as required, otherwise WARNING. The patient and the site parameters are both
 * read before the active and eligible test.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Common.Services;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    public class PatientLanguageInformationIncomplete : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;
        readonly ISiteParameters siteParameters;

        public PatientLanguageInformationIncomplete(PatientRecordDataProvider patientRecordChecks, ISiteParameters siteParameters)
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
            get { yield return "041"; }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            Patient patient = patientRecordChecks.GetPatient(patientId);

            var mandatoryErrorSite = siteParameters.GetSiteParameters("PATIENT");
            // A null parameter group counts as not mandatory, which gives a WARNING.
            bool isMandatory = mandatoryErrorSite != null &&
                                  mandatoryErrorSite["PRIMARY LANGUAGE"].Required;

            // Built once and shared by every branch below; each path adds it at most once, so the
            // list holds zero or one item.
            var error = new ErrorWarningNotification("041", Region,
                    isMandatory ? RecordNotificationStatus.ERROR : RecordNotificationStatus.WARNING);

            if (recordIsActive && eligible)
            {
                PatientLanguagesEntry languageEntry = patient.GetEffectiveLanguageEntry();

                if (languageEntry != null)
                {
                    if (languageEntry.PrimaryLanguage == null)
                    {
                        notifications.Add(error);
                    }
                    else
                    {
                        // This early return also skips the interpreter and proficiency test below,
                        // even when those fields are empty.
                        if (languageEntry.PreferredLanguage != null && languageEntry.PreferredLanguage.Code == "654")
                        {
                            // stop checking because patient refused to answer
                            return notifications;
                        }

                        // For any other primary language, 041 is raised only when
                        // InterpreterRequired and EnglishProficiency are both null. For example,
                        // primary code "144" with both null raises nothing, and another code with
                        // only EnglishProficiency set also raises nothing.
                        if (languageEntry.PrimaryLanguage.Code != "144" && languageEntry.InterpreterRequired == null && languageEntry.EnglishProficiency == null)
                        {
                            notifications.Add(error);
                        }
                    }
                }
                else
                {
                    // Having no effective language entry at all is treated like a missing primary
                    // language.
                    notifications.Add(error);
                }
            }

            return notifications;
        }
    }
}
