/*
 * Checks a patient's active railroad eligibility records and reports failures as notifications
 * tagged "RLD". Verify loads the patient's records, keeps the active ones and runs the member-name
 * check, then the address check, on each. Each failure appends one notification through Notify, so
 * a record with both problems yields a 236 entry followed by a 327 entry. Inactive or ineligible
 * patients, and patients with no records, get an empty list.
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
	public class RailroadInsuranceChecks : IPatientRecordCheck
	{
		private readonly IQueryRepository repository;
		private readonly Regex nameExpression;
		
		public RailroadInsuranceChecks(IQueryRepository repository)
		{
			// Accepts "last,first" with up to two letter-only words after a space; "Smith, John"
			// fails because a space follows the comma.
			nameExpression = new Regex(@"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$");
			this.repository = repository;
		}
		
		public string Region
		{
			get { return "RLD"; }
		}

		public IEnumerable<string> ErrorCodes
		{
			get
			{
				yield return "327";
				yield return "236";
			}
		}

		public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, DateTime updatedOn)
		{
			var result = new List<ErrorWarningNotification>();
			
			// verify healthplans
			if(recordIsActive && eligible)
			{				
				// The patient ID is compared as invariant text, e.g. 42 as "42"; the IsActive
				// filter runs on the loaded list.
				var eligibilities = this.repository.Query<PatientRailroadEligible>().Where(x => x.Patient.ID == patientId.ToString(CultureInfo.InvariantCulture)).ToList();
				foreach(var insurance in eligibilities.Where(x => x.IsActive()))
				{
					VerifyMemberName(result, insurance);
					VerifyAddress(result, insurance);
				}
			}
			
			return result;
		}

		private void VerifyAddress(List<ErrorWarningNotification> notifications, PatientRailroadEligible insurance)
		{
			// Only the insurer's own address is consulted, with no plan fallback.
			if(!insurance.Insurer.IsAddressComplete())
			{
				this.Notify(code:"327", status: RecordNotificationStatus.Error, notifications: notifications, insurance: insurance);
			}
		}

		private void VerifyMemberName(List<ErrorWarningNotification> notifications, PatientRailroadEligible insurance)
		{
			var name = insurance.RailroadName;
			// A null, empty or whitespace-only name fails before the pattern is tried.
			if(string.IsNullOrWhiteSpace(name) || !nameExpression.IsMatch(name))
			{
				this.Notify(code:"236", status: RecordNotificationStatus.Error, notifications: notifications, insurance: insurance);
			}
		}

		private void Notify(string code, RecordNotificationStatus status, IList<ErrorWarningNotification> notifications, PatientRailroadEligible insurance)
		{
			var message = new ErrorWarningNotification(code, this.Region, status);
			message.AddParameter("InsuranceId", insurance.Id).AddParameter("InsurerId", insurance.Insurer.ID);
			message.Message = insurance.Insurer.Name;
			notifications.Add(message);
		}
	}
}
