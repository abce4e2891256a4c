/*
 * Checks in region "PVT" the release of information held for an active, eligible patient. The
 * newest record by ReleaseOfInformationDate is fetched. With none, "013" is raised, but only for a
 * dependant whose record was updated within the last year. A record older than one year raises
 * "014". Both take Error severity when the site's "PATIENT" parameters mark "RELEASE OF
 * INFORMATION" required, and Warning otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FluentDateTime;
using Brinotec.Common.Models;
using Brinotec.Common.Services;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.PatientRecordChecks
{
    public class ROIMissingOrExpired : IPatientRecordCheck
    {
        readonly IPatientEligibilities patientEligibilities;
        readonly IQueryRepository queryRepository;
        readonly ISiteParameters siteParameters;

        public ROIMissingOrExpired(IPatientEligibilities patientEligibilities,
            IQueryRepository queryRepository, ISiteParameters siteParameters)
        {
            this.siteParameters = siteParameters;
            this.patientEligibilities = patientEligibilities;
            this.queryRepository = queryRepository;
        }

        public string Region
        {
            get { return "PVT"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get
            {
                yield return "014";
                yield return "013";
            }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, DateTime updatedOn)
        {
            var notifications = new List<ErrorWarningNotification>();
            // Inactive or ineligible records skip both the missing and the expiry checks.
            if (!recordIsActive || !eligible)
                return notifications;

            var roi =
                queryRepository.Query<ReleaseOfInformation>().Where(
                        x => x.Patient.ID == patientId.ToString(CultureInfo.InvariantCulture))
                    .OrderByDescending(x => x.ReleaseOfInformationDate).Take(1).FirstOrDefault();
            // Exactly one of the two checks runs, so "013" and "014" are never raised together.
            if (roi == null)
                VerifyROIMissing(notifications, patientId, updatedOn);
            else 
                VerifyROIExpiry(notifications, roi);

            return notifications;
        }

        void VerifyROIMissing(IList<ErrorWarningNotification> notifications, long patientId, DateTime updatedOn )
        {
            var mandatoryFieldsSite = siteParameters.GetSiteParameters("PATIENT");
            // When no "PATIENT" site parameters are returned, the field counts as not required and
            // the severity falls to Warning.
            var mandatory = mandatoryFieldsSite != null && mandatoryFieldsSite["RELEASE OF INFORMATION"].Required;
            // When the site marks the field required the status is Error, otherwise Warning.
            var error = new ErrorWarningNotification("013", Region, mandatory?RecordNotificationStatus.Error:RecordNotificationStatus.Warning);
                
            // Both conditions must hold: updatedOn two years ago gives no "013" even for a
            // dependant, and a non-dependant never gets it.
            if (updatedOn.IsAfter(1.Years().Ago()) && patientEligibilities.IsDependant(patientId))
            {
                notifications.Add(error);
            }
        }

        void VerifyROIExpiry(IList<ErrorWarningNotification> notifications, ReleaseOfInformation roi)
        {
            var mandatoryFieldsSite = siteParameters.GetSiteParameters("PATIENT");
            // Uses the same site rule as the missing check, so the two codes always share a
            // severity.
            var mandatoryError = mandatoryFieldsSite != null && mandatoryFieldsSite["RELEASE OF INFORMATION"].Required;
            
            var error = new ErrorWarningNotification("014", Region, mandatoryError?RecordNotificationStatus.Error:RecordNotificationStatus.Warning);

            // One year is measured back from now, so a release dated thirteen months ago raises
            // "014" and one dated six months ago does not.
            if (roi.ReleaseOfInformationDate.IsBefore(1.Years().Ago()))
            {
                notifications.Add(error);
            }
        }
    }
 
}
