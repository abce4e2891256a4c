/*
 * Checks a patient's active Medicare eligibility records and reports failures as notifications
 * tagged "MCR". Verify loads the patient's records, keeps the active ones and runs the name check,
 * then the address check, on each. Each failure appends one notification through Notify, which
 * attaches the record and insurer IDs and uses the insurer's name as the message. Inactive or
 * ineligible patients, and patients with no records, get an empty list.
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
	public class MedicareInsuranceChecks : IPatientRecordCheck
	{
		private readonly IQueryRepository repository;
		private readonly Regex nameExpression;
		
		public MedicareInsuranceChecks(IQueryRepository repository)
		{
			// Same pattern as the other member-name checks: "last,first" followed by up to two
			// letter-only words after a space, so "Smith, John" fails because a space follows the
			// comma.
			nameExpression = new Regex(@"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$");
			this.repository = repository;
		}
		
		public string Region
		{
			get { return "MCR"; }
		}

		public IEnumerable<string> ErrorCodes
		{
			get
			{
				yield return "227";
				yield return "136";
			}
		}

		public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, DateTime updatedOn)
		{
			var result = new List<ErrorWarningNotification>();
			
			// verify healthplans
			if(recordIsActive && eligible)
			{				
				// The patient ID is matched as invariant text, so 42 is compared as "42"; inactive
				// records are dropped in memory afterwards.
				var eligibilities = this.repository.Query<PatientMedicareEligible>().Where(x => x.Patient.ID == patientId.ToString(CultureInfo.InvariantCulture)).ToList();
				foreach(var insurance in eligibilities.Where(x => x.IsActive()))
				{
					VerifyMemberName(result, insurance);
					VerifyAddress(result, insurance);
				}
			}
			
			return result;
		}

		private void VerifyAddress(List<ErrorWarningNotification> notifications, PatientMedicareEligible insurance)
		{
			// Only the insurer's address is consulted here; there is no plan fallback as in the
			// Medicaid address check.
			if(!insurance.Insurer.IsAddressComplete())
			{
				this.Notify(code:"227", status: RecordNotificationStatus.Error, notifications: notifications, insurance: insurance);
			}
		}

		private void VerifyMemberName(List<ErrorWarningNotification> notifications, PatientMedicareEligible insurance)
		{
			var name = insurance.MedicareName;
			// A null, empty or whitespace-only name fails without reaching the pattern.
			if(string.IsNullOrWhiteSpace(name) || !nameExpression.IsMatch(name))
			{
				this.Notify(code:"136", status: RecordNotificationStatus.Error, notifications: notifications, insurance: insurance);
			}
		}

		private void Notify(string code, RecordNotificationStatus status, IList<ErrorWarningNotification> notifications, PatientMedicareEligible insurance)
		{
			var message = new ErrorWarningNotification(code, this.Region, status);
			message.AddParameter("InsuranceId", insurance.Id).AddParameter("InsurerId", insurance.Insurer.ID);
			message.Message = insurance.Insurer.Name;
			notifications.Add(message);
		}
	}
}
