/*
 * Checks a patient's active Medicaid eligibility records and reports each problem as a
 * notification tagged with the region code "MCD". Verify loads the patient's records, keeps the
 * active ones and runs five checks on each in a fixed order: plan, rate code, member name,
 * address, then coverage type. Each failing check appends one notification to a shared list
 * through Notify, so one record can produce several entries. The list is empty when nothing fails,
 * when there are no records, or when the patient is inactive or ineligible.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;


namespace Brinotec.Modules.PatientInsurance.Domain.PatientRecordChecks
{
	public class MedicaidInsuranceChecks : IPatientRecordCheck
	{
		private readonly IQueryRepository repository;
		private readonly Regex nameExpression;
		
		public MedicaidInsuranceChecks(IQueryRepository repository)
		{
			// Accepts "last,first", "last,first word" or "last,first word word". The part before
			// the comma allows letters, spaces, apostrophes and hyphens, the part after it allows
			// no spaces, and each trailing word is letters only. For example "O'Neil,Mary Ann"
			// matches, while "Smith, John" fails because a space follows the comma.
			nameExpression = new Regex(@"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$");
			this.repository = repository;
		}
		
		public string Region
		{
			get { return "MCD"; }
		}

		/// <summary>
		/// These are the codes this class can emit; 220 is raised as a warning and the others as
		/// errors.
		/// </summary>
		public IEnumerable<string> ErrorCodes
		{
			get
			{
				yield return "127";
				yield return "220";
				yield return "036";
				yield return "031";
				yield return "030";
			}
		}

		public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, DateTime updatedOn)
		{
			var result = new List<ErrorWarningNotification>();
			
			// verify healthplans
			if(recordIsActive && eligible)
			{				
				// Patient IDs are compared as invariant text, so 42 is matched as "42"; the
				// IsActive filter then runs in memory on the loaded list.
				var eligibilities = this.repository.Query<PatientMedicaidEligible>().Where(x => x.Patient.ID == patientId.ToString(CultureInfo.InvariantCulture)).ToList();
				foreach(var insurance in eligibilities.Where(x => x.IsActive()))
				{
					VerifyPlan(result, insurance);
					VerifyRateCode(result, insurance);
					VerifyMemberName(result, insurance);
					VerifyAddress(result, insurance);
					VerifyCoverageType(result, insurance);
				}
			}
			
			return result;
		}

		private void VerifyAddress(List<ErrorWarningNotification> notifications, PatientMedicaidEligible insurance)
		{
			// A linked plan's address is checked instead of the insurer's when a plan is present,
			// but the notification still carries the insurer's ID and name.
			var insurer = insurance.Plan != null ? insurance.Plan : insurance.Insurer;
			if(!insurer.IsAddressComplete())
			{
				this.Notify(code:"127", status: RecordNotificationStatus.Error, notifications: notifications, insurance: insurance);
			}
		}

		private void VerifyPlan(List<ErrorWarningNotification> notifications, PatientMedicaidEligible insurance)
		{
			// A missing PlanNameRequired value counts as required, unlike the rate code and
			// coverage flags, where a missing value skips the check.
			if(!insurance.Insurer.PlanNameRequired.HasValue || insurance.Insurer.PlanNameRequired.Value)
			{
				if(insurance.Plan == null && insurance.GroupInsurance == null)
				{
					this.Notify(code:"220", status: RecordNotificationStatus.Warning, notifications: notifications, insurance: insurance);
				}
			}
		}

		private void VerifyMemberName(List<ErrorWarningNotification> notifications, PatientMedicaidEligible insurance)
		{
			var name = insurance.MedicaidName;
			if(string.IsNullOrWhiteSpace(name) || !nameExpression.IsMatch(name))
			{
				this.Notify(code:"036", status: RecordNotificationStatus.Error, notifications: notifications, insurance: insurance);
			}
		}

		private void VerifyRateCode(List<ErrorWarningNotification> notifications, PatientMedicaidEligible insurance)
		{
			var insurer = insurance.Insurer;
			if(insurer.MedicaidRateCodeRequired.HasValue)
			{
				if(insurer.MedicaidRateCodeRequired.Value && string.IsNullOrWhiteSpace(insurance.RateCode))
				{
					this.Notify(code:"031", status: RecordNotificationStatus.Error, notifications: notifications, insurance: insurance);
				}
			}
		}

		private void VerifyCoverageType(List<ErrorWarningNotification> notifications, PatientMedicaidEligible insurance)
		{
			var insurer = insurance.Insurer;
			if(insurer.MedicaidCoverageRequired.HasValue)
			{
				// One notification per record, however many eligibility entries lack a coverage
				// type; an empty Eligibilities list passes.
				if(insurer.MedicaidCoverageRequired.Value && insurance.Eligibilities.Any(x => string.IsNullOrWhiteSpace(x.CoverageType)))
				{
					this.Notify(code:"030", status: RecordNotificationStatus.Error, notifications: notifications, insurance: insurance);
				}
			}
		}

		private void Notify(string code, RecordNotificationStatus status, IList<ErrorWarningNotification> notifications, PatientMedicaidEligible insurance)
		{
			var message = new ErrorWarningNotification(code, this.Region, status);
			message.AddParameter("InsuranceId", insurance.Id).AddParameter("InsurerId", insurance.Insurer.ID);
			message.Message = insurance.Insurer.Name;
			notifications.Add(message);
		}
	}
}
