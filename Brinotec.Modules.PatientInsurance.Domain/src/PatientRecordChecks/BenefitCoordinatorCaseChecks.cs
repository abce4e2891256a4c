/*
 * Flags a patient in region "CAS" who has benefit coordinator cases still open. A case counts when
 * it belongs to the patient and its status is null or has an Id other than "C". The check ignores
 * the active, eligible and updatedOn arguments.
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
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;
using Brinotec.Modules.PatientProfile.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.PatientRecordChecks
{
    public class BenefitCoordinatorCaseChecks : IPatientRecordCheck
    {
        readonly IQueryRepository repository;

        public BenefitCoordinatorCaseChecks(IQueryRepository repository)
        {
            this.repository = repository;
        }

        public string Region
        {
            get { return "CAS"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            // Only "034" is ever raised by this check.
            get { yield return "034"; }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, DateTime updatedOn)
        {
            var notifications = new List<ErrorWarningNotification>();

            // The numeric patient id is compared as an invariant-culture string, so 42 matches
            // "42". Cases with no status are counted as open.
            var numberOfOpenCases = repository.Query<BenefitCoordinatorCase>().Count(x => x.PatientId == patientId.ToString(CultureInfo.InvariantCulture) && (x.Status == null || x.Status.Id != "C"));
            // One notification is raised however many cases match, so three open cases still give
            // a single "034" error.
            if (numberOfOpenCases > 0)
            {
                var notification = new ErrorWarningNotification("034", Region, RecordNotificationStatus.Error);
                notifications.Add(notification);
            }

            return notifications;
        }
    }

}
