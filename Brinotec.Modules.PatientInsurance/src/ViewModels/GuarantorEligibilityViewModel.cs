/*
 * Holds the editable state of one guarantor eligibility record (ID, start date, optional end date,
 * and whether the start date may be edited) for data binding. Each data setter stores its value,
 * raises a change notification, and then runs validation, so validation follows every edit. The
 * date bounds are set once, at construction.
 */
#region Using Directives

using System;
using System.ComponentModel.DataAnnotations;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientInsurance.Validators;

#endregion

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    public class GuarantorEligibilityViewModel : EditViewModel
    {
        #region Constructors and Destructor

        public GuarantorEligibilityViewModel()
        {
            MinEligibilityDate = DateTime.Parse("1/1/1960");
            // This bound is computed from today's date when the instance is created, so it stays
            // two years past that day.
            MaxEligibilityDate = DateTime.Today.AddYears(2);
            // The validator is set here, before any setter can run validation.
            Validator = new GuarantorEligibilityValidator();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Public wrapper that runs the base validation and returns its result.
        /// </summary>
        public bool IsViewModelValid()
        {
            return Validate();
        }



        #endregion

        #region Properties

        private bool canEditStartDate;
        public bool CanEditStartDate
        {
            get { return canEditStartDate; }
            set
            {
                canEditStartDate = value;
                // This setter only notifies. Unlike the data properties below, it does not run
                // validation.
                RaisePropertyChanged(() => CanEditStartDate);
            }
        }
        
        private string id;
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
         
        private DateTime startDate;
        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                startDate = value;
                RaisePropertyChanged(() => StartDate);
                Validate();
            }
        }        

        private DateTime? endDate;
        public DateTime? EndDate
        {
            get { return endDate; }
            set
            {
                endDate = value;
                RaisePropertyChanged(() => EndDate);
                Validate();
            }
        }
        #endregion

        #region Override Methods

        /// <summary>
        /// Public entry point that starts the base class's dirty tracking.
        /// </summary>
        public void BeginTracking()
        {
            BeginDirtyTracking();
        }

        public DateTime MinEligibilityDate { get; set; }
        public DateTime MaxEligibilityDate { get; set; }

        #endregion
    }
}
