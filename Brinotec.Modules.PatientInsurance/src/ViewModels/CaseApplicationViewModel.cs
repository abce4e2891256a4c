/*
 * Holds the editable fields of a case application for a data-bound form, raising change
 * notifications on most setters and, for most of them, re-running the base Validate with a
 * CaseApplicationValidator. Setting OverallStatusOfApplicationId recomputes the ShowSubmitFields
 * flag instead of validating. Callers can check validity through IsViewModelValid and start dirty
 * tracking through BeginTracking.
 */
using System;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Validators;


namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    public class CaseApplicationViewModel : ValidatingViewModel
    {
        private bool showSubmitFields;
        private string id;
        private DateTime dateApplicationObtained;
        private string applicationTypeId;
        private Person personReceivingApplication;
        private string overallStatusOfApplicationId;
        private DateTime statusDate;
        private DateTime dateApplicationSubmitted;
        private string applicationSubmittedViaId;
        private string reasonForSubmission;
        private Person submittedBy;

        public CaseApplicationViewModel()
        {
            // The validator is assigned before any property is set because the
            // DateApplicationObtained setter below already calls Validate.
            Validator = new CaseApplicationValidator();

            // DateTime.Today gives the current date at midnight, while StatusDate and
            // DateApplicationSubmitted keep the default DateTime.MinValue.
            DateApplicationObtained = DateTime.Today;
            // Starts true even though OverallStatusOfApplicationId is still null, which would
            // compute false if that setter ran.
            ShowSubmitFields = true;
            IsChangeStatus = false;
        }


        public bool ShowSubmitFields
        {
            get { return showSubmitFields; }

            set
            {
                showSubmitFields = value;
                RaisePropertyChanged(() => ShowSubmitFields);
            }
        }

        /// <summary>
        /// Plain auto-property, so setting it neither raises PropertyChanged nor revalidates.
        /// </summary>
        public bool IsChangeStatus { get; set; }

        /// <summary>
        /// Returns the base Validate result, which the setters also trigger but discard.
        /// </summary>
        public bool IsViewModelValid()
        {
            return Validate();
        }

        public string ID
        {
            get { return id; }

            set
            {
                id = value;
                RaisePropertyChanged(() => ID);
                Validate();
            }
        }

        public DateTime DateApplicationObtained
        {
            get { return dateApplicationObtained; }

            set
            {
                dateApplicationObtained = value;
                RaisePropertyChanged(() => DateApplicationObtained);
                Validate();
            }
        }

        public string ApplicationTypeId
        {
            get { return applicationTypeId; }

            set
            {
                applicationTypeId = value;
                RaisePropertyChanged(() => ApplicationTypeId);
                Validate();
            }
        }

        /// <summary>
        /// Not linked to ApplicationTypeId: setting one leaves the other unchanged, and this
        /// property raises no notification.
        /// </summary>
        public PatientApplicationType ApplicationType { get; set; }

        public Person PersonReceivingApplication
        {
            get { return personReceivingApplication; }

            set
            {
                personReceivingApplication = value;
                RaisePropertyChanged(() => PersonReceivingApplication);
                Validate();
            }
        }

        public string OverallStatusOfApplicationId
        {
            get { return overallStatusOfApplicationId; }

            set
            {
                overallStatusOfApplicationId = value;
                RaisePropertyChanged(() => OverallStatusOfApplicationId);

                // Only the exact, case-sensitive code "R" yields true; null, empty, "r" or any
                // other code yields false. This setter calls no Validate, so a status change alone
                // does not revalidate.
                ShowSubmitFields = !string.IsNullOrEmpty(value) && value.Equals("R");
            }
        }

        /// <summary>
        /// Like ApplicationType, kept apart from its Id property with no notification or
        /// validation.
        /// </summary>
        public OverallStatusOfApplication OverallStatusOfApplication { get; set; }

        public DateTime StatusDate
        {
            get { return statusDate; }

            set
            {
                statusDate = value;
                RaisePropertyChanged(() => StatusDate);
                Validate();
            }
        }

        public DateTime DateApplicationSubmitted
        {
            get { return dateApplicationSubmitted; }

            set
            {
                dateApplicationSubmitted = value;
                RaisePropertyChanged(() => DateApplicationSubmitted);
                Validate();
            }
        }

        public string ApplicationSubmittedViaId
        {
            get { return applicationSubmittedViaId; }

            set
            {
                applicationSubmittedViaId = value;
                RaisePropertyChanged(() => ApplicationSubmittedViaId);
                Validate();
            }
        }

        /// <summary>
        /// Independent of ApplicationSubmittedViaId; assigning either leaves the other as it was.
        /// </summary>
        public ApplicationSubmittedVia ApplicationSubmittedVia { get; set; }

        public string ReasonForSubmission
        {
            get { return reasonForSubmission; }

            set
            {
                reasonForSubmission = value;
                RaisePropertyChanged(() => ReasonForSubmission);
                Validate();
            }
        }

        public Person SubmittedBy
        {
            get { return submittedBy; }

            set
            {
                submittedBy = value;
                RaisePropertyChanged(() => SubmittedBy);
                Validate();
            }
        }

        /// <summary>
        /// Defaults set in the constructor are assigned before this call, so they come before dirty
        /// tracking begins.
        /// </summary>
        public void BeginTracking()
        {
            BeginDirtyTracking();
        }
    }
}
