/*
 * Checks in region "MSP" that an active patient covered by "MEDICARE" or "RAIL ROAD" has a recent
 * MSP survey. Eligibility is asked of the eligibility service rather than taken from the eligible
 * argument. With no survey an "004" error is raised, and when the latest survey is older than 90
 * days a "005" warning is raised. At most one of the two is ever added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FluentDateTime;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;
using Patient = Brinotec.Common.Models.Patient;

namespace Brinotec.Modules.PatientInsurance.Domain.PatientRecordChecks
{
    public class MSPMissingOrExpired : IPatientRecordCheck
    {
        readonly IQueryRepository repository;
        readonly IPatientEligibilities patientEligibilities;

        public MSPMissingOrExpired(IQueryRepository repository, 
            IPatientEligibilities patientEligibilities)
        {
            this.repository = repository;
            this.patientEligibilities = patientEligibilities;
        }

        public string Region
        {
            get { return "MSP"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get
            {
                yield return "005";
                yield return "004";
            }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, DateTime updatedOn)
        {
            var notifications = new List<ErrorWarningNotification>();

            if(!recordIsActive) return notifications;

            // If no patient matches the invariant-culture id string, no notification is raised.
            var patient = repository.Query<Patient>().FirstOrDefault(x => x.ID == patientId.ToString(CultureInfo.InvariantCulture));

            if (patient == null) return notifications;

            // Eligibility under either plan is enough; a patient eligible for neither returns an
            // empty list.
            if (!patientEligibilities.IsEligible(patientId, "MEDICARE") && !patientEligibilities.IsEligible(patientId, "RAIL ROAD"))
            {
                return notifications;
            }

            // Only the survey with the latest DateSurveyGiven is looked at, so an older expired
            // survey does not matter once a newer one exists.
            var survey = repository.Query<MspSurvey>().Where(x => x.Patient.ID == patientId.ToString(CultureInfo.InvariantCulture))
                .OrderByDescending(x => x.DateSurveyGiven).Take(1).FirstOrDefault();
            if (survey == null) VerifySurveyMissing(notifications);
            else VerifySurveyExpired(notifications, survey);

            return notifications;
        }


        void VerifySurveyMissing(IList<ErrorWarningNotification> notifications)
        {
            notifications.Add(new ErrorWarningNotification("004", Region, RecordNotificationStatus.Error));
        }

        void VerifySurveyExpired(IList<ErrorWarningNotification> notifications, MspSurvey survey)
        {
            // The cutoff is 90 days before now; a survey given 100 days ago is earlier than that
            // and raises "005", one given 30 days ago raises nothing.
            if(survey.DateSurveyGiven.IsBefore(90.Days().Ago()))
            {
                notifications.Add(new ErrorWarningNotification("005", Region, RecordNotificationStatus.Warning));
            }
        }
    }
}
