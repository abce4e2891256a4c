/*
 * Checks the active injury entries on a patient's workers' compensation record and reports
 * failures as notifications tagged "WRK". Verify takes only the first record that matches the
 * patient, so a patient without one gets an empty list, and for each active entry it runs the
 * address check before the claim number check. Each failure appends one notification through
 * Notify, so an entry with both problems yields a 427 entry followed by a 122 entry.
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
	public class WorkmanCompChecks : IPatientRecordCheck
	{
		private readonly IQueryRepository repository;
		
		public WorkmanCompChecks(IQueryRepository repository)
		{
			this.repository = repository;
		}
		
		public string Region
		{
			get { return "WRK"; }
		}

		public IEnumerable<string> ErrorCodes
		{
			get
			{
				yield return "122";
				yield return "427";
			}
		}

		public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, DateTime updatedOn)
		{
			var result = new List<ErrorWarningNotification>();
			
			// verify healthplans
			if(recordIsActive && eligible)
			{
				// Only the first matching record is checked even if several exist; the patient ID
				// is compared as invariant text, so 42 becomes "42".
				var hostEligible = this.repository.Query<WorkmansCompensation>().FirstOrDefault(x => x.Patient.ID == patientId.ToString(CultureInfo.InvariantCulture));
				if(hostEligible != null)
				{
					foreach(var workman in hostEligible.WorkmansCompensationInjuryEntries.Where(x => x.IsActive()))
					{
						VerifyAddress(result, workman);
						VerifyClaimNumber(result, workman);
					}
				}
			}
			
			return result;
		}

		private void VerifyClaimNumber(List<ErrorWarningNotification> notifications, WorkmansCompensationInjuryEntry workman)
		{
			// A null, empty or whitespace-only claim number such as "  " fails.
			if(string.IsNullOrWhiteSpace(workman.ClaimNumber))
			{
				this.Notify(code:"122", status: RecordNotificationStatus.Error, notifications: notifications, insurance: workman);
			}			
		}

		private void VerifyAddress(List<ErrorWarningNotification> notifications, WorkmansCompensationInjuryEntry workman)
		{
			if(!workman.Insurer.IsAddressComplete())
			{
				this.Notify(code:"427", status: RecordNotificationStatus.Error, notifications: notifications, insurance: workman);
			}
		}

		private void Notify(string code, RecordNotificationStatus status, IList<ErrorWarningNotification> notifications, WorkmansCompensationInjuryEntry insurance)
		{
			var message = new ErrorWarningNotification(code, this.Region, status);
			message.AddParameter("InsuranceId", insurance.Id).AddParameter("InsurerId", insurance.Insurer.ID);
			message.Message = insurance.Insurer.Name;
			notifications.Add(message);
		}
	}
}
