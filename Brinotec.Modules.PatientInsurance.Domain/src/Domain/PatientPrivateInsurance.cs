/*
 * Keeps a patient's private insurers and updates them through one method that also creates an
 * entry. ChangePrivateInsurer looks up an entry by Id, adds a new one when there is no match, and
 * then copies every argument onto it, with a length rule for the policy number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class PatientPrivateInsurance : AggregateRoot<string>
    {
        public PatientPrivateInsurance()
        {
            PatientPrivateInsurers = new List<PrivateInsurer>();
        }
        
        [UsedImplicitly]
        public virtual Patient Patient { get; set; }
        
        
        public virtual IList<PrivateInsurer> PatientPrivateInsurers { get; set; }

        public virtual void ChangePrivateInsurer(
            string insuranceId,
            Insurer insurer,
            PolicyHolderEntity policyHolder,
            Relationship relationship,
            CoverageType coverageType,
            string insuredName,
            string memberNumber,
            string personCode,
            string primaryCareProvider,
            DateTime? cardFilingDate,
            bool cardOnFile,
            DateTime eligibilityStartDate,
            DateTime? eligibilityEndDate,
            string policyNumber)
        {
            if (PatientPrivateInsurers == null)
            {
                this.PatientPrivateInsurers = new List<PrivateInsurer>();
            }
            // When no Id matches, the new PrivateInsurer is appended without taking insuranceId as
            // its Id.
            var privInsurer = this.PatientPrivateInsurers.FirstOrDefault(x => x.Id == insuranceId);
            if (privInsurer == null)
            {
                // The new entry is added before its fields are set. Because it is the same object,
                // the list still sees the values assigned below.
                privInsurer = new PrivateInsurer();
                PatientPrivateInsurers.Add(privInsurer);
            }

            privInsurer.CardFilingDate = cardFilingDate;
            privInsurer.CardOnFile = cardOnFile;
            privInsurer.EligibilityEndDate = eligibilityEndDate;
            privInsurer.EligibilityStartDate = eligibilityStartDate;
            privInsurer.CoverageType = coverageType;
            privInsurer.InsuredName = insuredName;
            privInsurer.Insurer = insurer;
            privInsurer.MemberNumber = memberNumber;
            privInsurer.PatientPrivateInsurance = this;
            privInsurer.PersonCode = personCode;
            privInsurer.PolicyHolder = policyHolder;
            // The policy number is stored only when it is longer than five characters. "AB123" is
            // ignored, "AB1234" is stored, and an ignored value leaves the previous number in
            // place.
            if (policyNumber != null && policyNumber.Length > 5) privInsurer.PolicyNumber = policyNumber;
            privInsurer.PrimaryCareProvider = primaryCareProvider;
            privInsurer.RelationshipToInsured = relationship;
        }
    }
}
