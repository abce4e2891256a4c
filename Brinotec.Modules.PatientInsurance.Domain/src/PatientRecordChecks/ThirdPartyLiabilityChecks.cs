/*
 * Checks the active injury entries on a patient's third-party liability record and reports
 * failures as notifications tagged "TPL". Verify takes only the first record that matches the
 * patient, so a patient without one gets an empty list, and for each active entry it runs the
 * address check before the policy number check. Each failure appends one notification through
 * Notify, so an entry with both problems yields a 527 entry followed by a 222 entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.PatientRecordChecks
{
	public class ThirdPartyLiabilityChecks : IPatientRecordCheck
	{
		private readonly IQueryRepository repository;
		
		public ThirdPartyLiabilityChecks(IQueryRepository repository)
		{
			this.repository = repository;
		}
		
		public string Region
		{
			get { return "TPL"; }
		}

		public IEnumerable<string> ErrorCodes
		{
			get
			{
				yield return "222";
				yield return "527";
			}
		}

		public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, DateTime updatedOn)
		{
			var result = new List<ErrorWarningNotification>();
			
			// verify healthplans
			if(recordIsActive && eligible)
			{
				// FirstOrDefault means that if several records match the patient, only one is
				// checked; the ID is compared as invariant text, so 42 becomes "42".
				var hostEligible = this.repository.Query<ThirdPartyLiability>().FirstOrDefault(x => x.Patient.ID == patientId.ToString(CultureInfo.InvariantCulture));
				if(hostEligible != null)
				{
					foreach(var workman in hostEligible.DateOfThirdPartyInjuries.Where(x => x.IsActive()))
					{
						VerifyAddress(result, workman);
						VerifyClaimNumber(result, workman);
					}
				}
			}
			
			return result;
		}

		private void VerifyClaimNumber(List<ErrorWarningNotification> notifications, ThirdPartyInjury workman)
		{
			// Null, empty and whitespace-only policy numbers such as "  " all fail.
			if(string.IsNullOrWhiteSpace(workman.PolicyNumber))
			{
				this.Notify(code:"222", status: RecordNotificationStatus.Error, notifications: notifications, insurance: workman);
			}			
		}

		private void VerifyAddress(List<ErrorWarningNotification> notifications, ThirdPartyInjury workman)
		{
			if(!workman.Insurer.IsAddressComplete())
			{
				this.Notify(code:"527", status: RecordNotificationStatus.Error, notifications: notifications, insurance: workman);
			}
		}

		private void Notify(string code, RecordNotificationStatus status, IList<ErrorWarningNotification> notifications, ThirdPartyInjury insurance)
		{
			var message = new ErrorWarningNotification(code, this.Region, status);
			message.AddParameter("InsuranceId", insurance.Id).AddParameter("InsurerId", insurance.Insurer.ID);
			message.Message = insurance.Insurer.Name;
			notifications.Add(message);
		}
	}
}
