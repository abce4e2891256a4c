/*
 * Holds one policy member's editable fields for data binding. Nearly every setter stores its
 * value, raises a change notification and reruns validation with the
 * PolicyMemberViewModelValidator assigned in the constructor. Setting ID or Member also fills in
 * derived fields through their own setters, so those nested setters notify and validate before the
 * outer setter stores its value. ID and Member both write PatientKey, so whichever was set last
 * decides the key.
 */
namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    using System;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientInsurance.Models;
    using Brinotec.Modules.PatientInsurance.Validators;

    public class PolicyMemberViewModel : ValidatingViewModel
    {
        private string id;
        private PatientSearch member;
        private string patientKey;
        private DateTime eligibilityStartDate;
        private DateTime? eligibilityEndDate;
        private string insuredName;
        private string policyNumber;
        private string primaryCareProvider;
        private bool cardOnFile;
        private DateTime? cardFilingDate;
        private string memberNumber;
        private string personCode;
        private string relationshipToInsuredId;

        /// <summary>
        /// The validator has to be in place here because every setter calls Validate, and dirty
        /// tracking begins only once the object holds its default state.
        /// </summary>
        public PolicyMemberViewModel()
        {
            base.Validator = new PolicyMemberViewModelValidator();
            base.BeginDirtyTracking();
        }

        /// <summary>
        /// Exposes the result of the base Validate call to callers such as a dialog that checks the
        /// member before saving.
        /// </summary>
        public bool IsViewModelValid()
        {
            return base.Validate();
        }

        public string ID
        {
            get { return this.id; }
            set
            {
                // A null or empty ID leaves PatientKey as it was. A leading dash, as in "-7",
                // yields an empty string, which the PatientKey setter accepts because it rejects
                // only null.
                if (!string.IsNullOrEmpty(value))
                {
                    // The patient key is the part before the first '-', e.g. "12345-2" gives
                    // "12345". A non-empty value with no '-' is used whole as the patient key.
                    int dashIndex = value.IndexOf('-');
                    this.PatientKey = dashIndex < 0 ? value : value.Remove(dashIndex);
                }
                
                this.id = value;
                this.RaisePropertyChanged(() => this.ID);
                this.Validate();
            }
        }

        public PatientSearch Member
        {
            get
            {
                return this.member;
            }

            // When the value is null, Member is cleared but the previous InsuredName and
            // PatientKey stay. When the value has a null ID, the PatientKey setter ignores it and
            // the old key stays.
            set
            {
                if (value != null)
                {
                    this.InsuredName = value.ActualName;
                    this.PatientKey = value.ID;
                }

                this.member = value;
                this.RaisePropertyChanged(() => this.Member);
                this.Validate();
            }
        }

        /// <summary>
        /// Both auto-properties raise no change notification and trigger no validation. Neither is
        /// kept in step with RelationshipToInsuredId.
        /// </summary>
        public Relationship RelationshipToInsured { get; set; }

        public CoverageType Coverage { get; set; }

        public string PatientKey
        {
            get { return this.patientKey; }
            // Null is dropped silently, with no notification and no validation. Once a key is set,
            // it can be replaced but never cleared back to null.
            set
            {
                if (value == null)
                {
                    return;
                }

                this.patientKey = value;
                this.RaisePropertyChanged(() => this.PatientKey);
                this.Validate();
            }
        }

        /// <summary>
        /// Until it is assigned, this holds default(DateTime), which is DateTime.MinValue. The end
        /// date and card filing date are nullable and start as null.
        /// </summary>
        public DateTime EligibilityStartDate
        {
            get { return this.eligibilityStartDate; }
            set
            {
                this.eligibilityStartDate = value;
                this.RaisePropertyChanged(() => this.EligibilityStartDate);
                this.Validate();
            }
        }

        public DateTime? EligibilityEndDate
        {
            get { return this.eligibilityEndDate; }
            set
            {
                this.eligibilityEndDate = value;
                this.RaisePropertyChanged(() => this.EligibilityEndDate);
                this.Validate();
            }
        }

        public string InsuredName
        {
            get { return this.insuredName; }
            set
            {
                this.insuredName = value;
                this.RaisePropertyChanged(() => this.InsuredName);
                this.Validate();
            }
        }

        public string PolicyNumber
        {
            get { return this.policyNumber; }
            set
            {
                this.policyNumber = value;
                this.RaisePropertyChanged(() => this.PolicyNumber);
                this.Validate();
            }
        }

        public string PrimaryCareProvider
        {
            get { return this.primaryCareProvider; }
            set
            {
                this.primaryCareProvider = value;
                this.RaisePropertyChanged(() => this.PrimaryCareProvider);
                this.Validate();
            }
        }

        /// <summary>
        /// Nothing here links this flag to CardFilingDate. Any rule tying the two together lives in
        /// the validator.
        /// </summary>
        public bool CardOnFile
        {
            get { return this.cardOnFile; }
            set
            {
                this.cardOnFile = value;
                this.RaisePropertyChanged(() => this.CardOnFile);
                this.Validate();
            }
        }

        public DateTime? CardFilingDate
        {
            get { return this.cardFilingDate; }
            set
            {
                this.cardFilingDate = value;
                this.RaisePropertyChanged(() => this.CardFilingDate);
                this.Validate();
            }
        }

        public string MemberNumber
        {
            get { return this.memberNumber; }
            set
            {
                this.memberNumber = value;
                this.RaisePropertyChanged(() => this.MemberNumber);
                this.Validate();
            }
        }

        public string PersonCode
        {
            get { return this.personCode; }
            set
            {
                this.personCode = value;
                this.RaisePropertyChanged(() => this.PersonCode);
                this.Validate();
            }
        }

        /// <summary>
        /// This string is stored independently of the RelationshipToInsured object, and setting one
        /// never updates the other.
        /// </summary>
        public string RelationshipToInsuredId
        {
            get { return this.relationshipToInsuredId; }
            set
            {
                this.relationshipToInsuredId = value;
                this.RaisePropertyChanged(() => this.RelationshipToInsuredId);
                this.Validate();
            }
        }
    }
}
