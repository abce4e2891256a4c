/*
 * Validates a patient's private insurance data. Verify loads the patient's first private insurance
 * record, then runs insurer-level and policy-holder checks in a fixed order for each active
 * insurer. Each failed check calls Notify, which appends one notification to a single list shared
 * across all insurers. Each notification carries the code, region "PVT", an Error or Warning
 * status and the insurer identifiers. The compiled name expression and the repository are the only
 * instance state, and both are reused across calls.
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
using Brinotec.Modules.PatientInsurance.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.PatientRecordChecks
{
    /// <summary>
    /// Checks each active private insurer for policy holder, relationship, supplemental and address
    /// problems; every notification carries the insurance and insurer IDs and the insurer name.
    /// </summary>
    public class PrivateInsuranceChecks : IPatientRecordCheck
    {
        readonly IQueryRepository repository;
        readonly Regex nameExpression;

        public PrivateInsuranceChecks(IQueryRepository repository, IPatientEligibilities patientEligibilities)
        {
            // Accepts "Last,First", "Last,First Middle" or "Last,First Middle Suffix" with no
            // space after the comma. The whole text must match one of the forms.
            nameExpression = 
                new Regex(@"^(?:[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}\s[a-zA-Z]{1,25}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29}\s[a-zA-Z]{1,26}|[a-zA-Z '-]{1,29},[a-zA-Z'-]{1,29})$");
            // The name expression is reused by VerifyPolicyHolderName on every call. Example:
            // "O'Neil,Mary Ann" matches the two-word form, while "Smith,John A B C" fails because
            // at most three space-separated words may follow the comma.
            this.repository = repository;
        }

        /// <summary>
        /// Every notification built by Notify is stamped with this region.
        /// </summary>
        public string Region
        {
            get { return "PVT"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get
            {
                yield return "027";
                yield return "011";
                yield return "016";
                yield return "017";
            }
        }

        /// <summary>
        /// Returns an empty list when there is no insurance record. Otherwise the list holds one
        /// entry per failed check per active insurer, in the order the checks run.
        /// </summary>
        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, DateTime updatedOn)
        {
            var notifications = new List<ErrorWarningNotification>();
            // Inactive or ineligible records are skipped entirely.
            if (!recordIsActive || !eligible) return notifications;
            // Patient IDs are compared as text, so the numeric ID is formatted with the invariant
            // culture; for example, 1234 becomes "1234". Only the first matching insurance record
            // is examined.
            var patientInsurance = repository.Query<PatientPrivateInsurance>().FirstOrDefault(x => x.Patient.ID == patientId.ToString(CultureInfo.InvariantCulture));
            if (patientInsurance == null) return notifications;

            // Inactive insurers are skipped. Two active insurers that both lack a policy holder
            // yield two 023 entries, told apart only by their InsuranceId parameter.
            foreach(var insurer in patientInsurance.PatientPrivateInsurers.Where(x=>x.IsActive()))
                VerifyPrivateInsurer(notifications, insurer);
            
            return notifications;
        }

        /// <summary>
        /// The call order fixes the order of the notifications. The policy holder results come
        /// first, then 016, 011 and 027.
        /// </summary>
        void VerifyPrivateInsurer(IList<ErrorWarningNotification> notifications, PrivateInsurer insurer)
        {
            // The policy holder check raises 023 or, when a holder exists, runs codes 010, 019,
            // 024, 020, 025, 322 and 017.
            VerifyPolicyHolder(notifications, insurer); // 023
            VerifyRelationship(notifications, insurer); // 016
            VerifyMedicareSupplimental(notifications, insurer); // 011
            VerifyAddress(notifications, insurer); // 027
        }

        void VerifyAddress(IList<ErrorWarningNotification> notifications, PrivateInsurer insurance)
        {
            if (!insurance.Insurer.IsAddressComplete()) // 027
                Notify("027", RecordNotificationStatus.Warning, notifications, insurance);
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so "m" does not raise 011.
        /// </summary>
        void VerifyMedicareSupplimental(IList<ErrorWarningNotification> notifications, PrivateInsurer insurer)
        {
            // Insurer type "M" always raises 011 as an error for that insurer.
            if (insurer.Insurer.InsurerType.Code == "M") // 011
                Notify("011", RecordNotificationStatus.Error, notifications, insurer);
        }

        void VerifyRelationship(IList<ErrorWarningNotification> notifications, PrivateInsurer insurer)
        {
            if (insurer.RelationshipToInsured == null) // 016
                Notify("016", RecordNotificationStatus.Warning, notifications, insurer);
            
        }

        /// <summary>
        /// Only a null coverage type raises 017. It is the last holder check, so its entry follows
        /// any 322 for the same insurer.
        /// </summary>
        void VerifyCoverageType(IList<ErrorWarningNotification> notifications, PolicyHolderEntity holder, PrivateInsurer insurer)
        {
            if (holder.CoverageType == null) // 017
                Notify("017", RecordNotificationStatus.Error, notifications, insurer);
        }

        /// <summary>
        /// Without a policy holder only 023 is raised; the holder field checks are skipped because
        /// they would dereference null.
        /// </summary>
        void VerifyPolicyHolder(IList<ErrorWarningNotification> notifications, PrivateInsurer insurer)
        {
            if (insurer.PolicyHolder == null)
            {
                Notify("023", RecordNotificationStatus.Warning, notifications, insurer);
                return; // 023
            }
            
            // The holder checks are independent and do not stop early. One holder missing every
            // field produces seven notifications for that insurer: 010, 019, 024, 020, 025, 322
            // and 017.
            VerifyPolicyHolderAddress(notifications, insurer.PolicyHolder, insurer);
            VerifyPolicyHolderEmployment(notifications, insurer.PolicyHolder, insurer);
            VerifyPolicyHolderName(notifications, insurer.PolicyHolder, insurer);
            VerifyGroup(notifications, insurer.PolicyHolder, insurer); 
            VerifyInsuredGender(notifications, insurer.PolicyHolder, insurer);
            VerifyPolicyHolderNumber(notifications, insurer.PolicyHolder, insurer);
            VerifyCoverageType(notifications, insurer.PolicyHolder, insurer);
        }

        void VerifyGroup(IList<ErrorWarningNotification> notifications, PolicyHolderEntity holder, PrivateInsurer insurer)
        {
            // Only null raises 020. An empty or whitespace group name passes, unlike the policy
            // number check.
            if(holder.GroupName == null)
                Notify("020", RecordNotificationStatus.Error, notifications, insurer);
        }

        /// <summary>
        /// Example: "Smith,John" passes, "Smith, John" fails because of the space after the comma,
        /// and "" fails through the blank test.
        /// </summary>
        void VerifyPolicyHolderName(IList<ErrorWarningNotification> notifications, PolicyHolderEntity policyHolder, PrivateInsurer insurer)
        {
            // A blank name is tested first so the expression never runs on null.
            if (string.IsNullOrWhiteSpace(policyHolder.NameOfPolicyHolder)
                                || !nameExpression.IsMatch(policyHolder.NameOfPolicyHolder))
                Notify("024", RecordNotificationStatus.Warning, notifications, insurer);
        }

        void VerifyPolicyHolderNumber(IList<ErrorWarningNotification> notifications, PolicyHolderEntity policyHolder, PrivateInsurer insurer)
        {
            // Whitespace-only policy numbers count as missing.
            if (string.IsNullOrWhiteSpace(policyHolder.PolicyNumber))
                Notify("322", RecordNotificationStatus.Warning, notifications, insurer);
        }

        /// <summary>
        /// Only a missing value raises 025; the value itself is not inspected.
        /// </summary>
        void VerifyInsuredGender(IList<ErrorWarningNotification> notifications, PolicyHolderEntity holder, PrivateInsurer insurer)
        {
            if (holder.PolicyHoldersSex == null) // 025
                Notify("025", RecordNotificationStatus.Warning, notifications, insurer);
        }

        /// <summary>
        /// How completeness is judged is left to the holder's own IsAddressComplete; here it only
        /// maps a false result to 010.
        /// </summary>
        void VerifyPolicyHolderAddress(IList<ErrorWarningNotification> notifications, PolicyHolderEntity holder, PrivateInsurer insurer)
        {
            if (!holder.IsAddressComplete()) // 010
                Notify("010", RecordNotificationStatus.Warning, notifications, insurer);
        }

        /// <summary>
        /// A null employment status is reported as an Error, unlike most holder checks, which are
        /// Warnings.
        /// </summary>
        void VerifyPolicyHolderEmployment(IList<ErrorWarningNotification> notifications, PolicyHolderEntity holder, PrivateInsurer insurer)
        {
            if (holder.HoldersEmploymentStatus == null) // 019
                Notify("019", RecordNotificationStatus.Error, notifications, insurer);
        }

        /// <summary>
        /// Builds a notification with the given code, this check's region and the given status. It
        /// then chains the two identifier parameters onto it.
        /// </summary>
        void Notify(string code, RecordNotificationStatus status, IList<ErrorWarningNotification> notifications, PrivateInsurer insurer)
        {
            var notification = new ErrorWarningNotification(code, Region, status);

            notification
                .AddParameter("InsuranceId", insurer.Id)
                .AddParameter("InsurerId", insurer.Insurer.ID);

            // The insurer name is the message, so Insurer must be non-null for every active
            // insurer reaching this point.
            notification.Message = insurer.Insurer.Name;

            // Appends to the caller's list, so a single Verify call gathers all insurers' results
            // in one place.
            notifications.Add(notification);
        }
    }
}
