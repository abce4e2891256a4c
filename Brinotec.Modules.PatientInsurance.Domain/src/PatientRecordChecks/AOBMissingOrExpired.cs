/*
 * Flags a patient record whose assignment of benefits is absent or stale. Verify acts only on
 * active records for private-eligible dependants: it loads the site's "PATIENT" parameters and the
 * latest AssignmentOfBenefits, then reports 001 when none exists or checks age and insurance
 * timing for 003. Severity is Error when the site requires the obtained-date field, otherwise
 * Message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FluentDateTime;
using Brinotec.Common.Models;
using Brinotec.Common.Services;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientInsurance.Domain.PatientRecordChecks
{
	public class AOBMissingOrExpired : IPatientRecordCheck
	{
		private readonly IPatientEligibilities patientEligibilities;
		private readonly IQueryRepository queryRepository;
		private readonly ISiteParameters siteParameters;

		public AOBMissingOrExpired(IPatientEligibilities patientEligibilities, IQueryRepository queryRepository, ISiteParameters siteParameters)
		{
			this.patientEligibilities = patientEligibilities;
			this.queryRepository = queryRepository;
			this.siteParameters = siteParameters;
		}

		public string Region
		{
			get { return "PVT"; }
		}

		/// <summary>
		/// Codes this check can emit: 003 from VerifyAOBExpiry and 001 from VerifyAOBMissing.
		/// </summary>
		public IEnumerable<string> ErrorCodes
		{
			get
			{
				yield return "003";
				yield return "001";
			}
		}

		public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, DateTime updatedOn)
		{
			var notifications = new List<ErrorWarningNotification>();

			if (recordIsActive && patientEligibilities.IsEligible(patientId, "PRIVATE") && patientEligibilities.IsDependant(patientId))
			{
				var parameters = siteParameters.GetSiteParameters("PATIENT");
				// Patient.ID is compared as a string, so the id is formatted with the invariant
				// culture; descending order by obtained date plus FirstOrDefault yields the newest
				// AOB, or null when there is none.
				var aob = queryRepository.Query<AssignmentOfBenefits>().Where(x => x.Patient.ID == patientId.ToString(System.Globalization.CultureInfo.InvariantCulture)).OrderByDescending(x => x.AssignBenefitsObtainedDate).Take(1).FirstOrDefault();

				if (aob == null)
				{
					VerifyAOBMissing(notifications, parameters);
				}
				else
				{
					VerifyAOBExpiry(patientId, notifications, parameters, aob);
				}
			}

			return notifications;
		}


		private void VerifyAOBMissing(List<ErrorWarningNotification> notifications, MandatoryFieldsSite parameters)
		{
			// With no site parameters the field counts as not required, so the notice is only a
			// Message.
			var required = parameters != null && parameters["ASSIGN BENEFITS OBTAINED DATE"].Required;
			var notification = new ErrorWarningNotification("001", Region, required ? RecordNotificationStatus.Error : RecordNotificationStatus.Message);
			notifications.Add(notification);
		}

		private void VerifyAOBExpiry(long patientId, List<ErrorWarningNotification> notifications, MandatoryFieldsSite parameters, AssignmentOfBenefits aob)
		{
			var obtainedDate = aob.AssignBenefitsObtainedDate;
			var required = parameters != null && parameters["ASSIGN BENEFITS OBTAINED DATE"].Required;
			// Flags 003 when the AOB was obtained more than a year before now, for example
			// thirteen months ago, or when PrivateInsuranceStartedBeforeAob returns false for the
			// obtained date.
			if (obtainedDate.IsBefore(1.Years().Ago()) || !patientEligibilities.PrivateInsuranceStartedBeforeAob(patientId, obtainedDate))
			{
				notifications.Add(new ErrorWarningNotification("003", Region, required ? RecordNotificationStatus.Error : RecordNotificationStatus.Message));
			}
		}
	}
}
