/*
 * Warns with code 037 when an active patient's internet access questions were never answered or
 * were last answered more than a year ago. Verify loads the patient first, then tests the latest
 * question date. The eligible flag and updatedOn are not used.
 */
using System.Collections.Generic;
using System.Linq;
using FluentDateTime;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    public class InternetAccessInfoPast1Year : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;

        public InternetAccessInfoPast1Year(PatientRecordDataProvider patientRecordChecks)
        {
            this.patientRecordChecks = patientRecordChecks;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get { 
                yield return "037"; 
            }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            // The patient is loaded before the active check, so the lookup also runs for inactive
            // records.
            Patient patient = patientRecordChecks.GetPatient(patientId);

            if (recordIsActive)
            {
                var internectAccessQuestions = patient.InternectAccessQuestions.ToList();

                if (internectAccessQuestions.Count > 0)
                {
                    // Max over nullable dates skips nulls and is null only when every question
                    // lacks a date. For example, dates of two years ago and null give two years
                    // ago, which is older than one year and raises 037.
                    var lastQuestion = internectAccessQuestions.Max(x => x.InternetAccessQuestionDate);

                    if (!lastQuestion.HasValue || lastQuestion.Value.IsBefore(1.Years().Ago()))
                    {
                        notifications.Add(new ErrorWarningNotification("037", Region, RecordNotificationStatus.WARNING));
                    }
                }
                else
                {
                    // Having no recorded questions at all is treated the same as a stale answer.
                    notifications.Add(new ErrorWarningNotification("037", Region, RecordNotificationStatus.WARNING));
                }
            }

            return notifications;
        }
    }
}
