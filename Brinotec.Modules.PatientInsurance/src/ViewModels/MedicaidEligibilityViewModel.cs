/*
 * Holds one Medicaid eligibility entry being edited: an ID, a start date, an optional end date and
 * a coverage type. Each of these is re-validated through MedicaidEligibilityValidator whenever it
 * is set. The constructor fixes the date bounds the view can bind to. Dirty tracking starts only
 * when a caller invokes BeginTracking, unlike the Medicare and Railroad view models, whose
 * constructors start it themselves.
 */
namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    using System;
    using System.Collections.Generic;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Modules.PatientInsurance.Models;
    using Brinotec.Modules.PatientInsurance.Validators;

    public class MedicaidEligibilityViewModel : ValidatingViewModel
    {
        #region fields
        private bool canEditStartDate;

        private string id;
        private DateTime startDate;
        private DateTime? endDate;
        private string coverageType;
        
        #endregion fields

        public MedicaidEligibilityViewModel()
        {
            this.Validator = new MedicaidEligibilityValidator();
            this.TodayDate = DateTime.Today;
            // These bounds are captured once at construction and do not move if the instance lives
            // past midnight.
            this.MinDate = DateTime.Today.AddYears(-150);
            this.MinEligibilityDate = DateTime.Parse("1/1/1960");
            // Derived from the TodayDate assigned above, so this line must stay after that
            // assignment.
            this.MaxEligibilityDate = TodayDate.AddYears(2);
        }

        #region public methods

        public bool IsViewModelValid()
        {
            // Returns the result of the base Validate call, the same check that the ID, date and
            // coverage setters run on each change.
            return this.Validate();
        }

        public void BeginTracking()
        {
            // Callers choose when edits start counting; any values set before this call are made
            // before tracking begins.
            this.BeginDirtyTracking();
        }

        #endregion public methods

        #region properties

        public bool CanEditStartDate
        {
            get
            {
                return this.canEditStartDate;
            }

            set
            {
                // Only raises a change notification; unlike the data fields, it does not re-run
                // validation.
                this.canEditStartDate = value;
                this.RaisePropertyChanged(() => this.CanEditStartDate);
            }
        }

        public string ID
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
                this.RaisePropertyChanged(() => this.ID);
                this.Validate();
            }
        }

        public DateTime StartDate
        {
            get
            {
                return this.startDate;
            }

            set
            {
                this.startDate = value;
                this.RaisePropertyChanged(() => this.StartDate);
                this.Validate();
            }
        }

        public DateTime? EndDate
        {
            get
            {
                return this.endDate;
            }

            set
            {
                this.endDate = value;
                this.RaisePropertyChanged(() => this.EndDate);
                // A null end date is stored and validated like any other value.
                this.Validate();
            }
        }

        public string CoverageType
        {
            get
            {
                return this.coverageType;
            }

            set
            {
                this.coverageType = value;
                this.RaisePropertyChanged(() => this.CoverageType);
                this.Validate();
            }
        }

        /// <summary>
        /// Plain auto-properties: assigning these raises no change notification and no validation.
        /// </summary>
        public List<MedicaidEligibility> MedicaidEligibilities { get; set; }

        public MedicaidEligibility MedicaidEligibility { get; set; }

        public DateTime TodayDate { get; set; }

        public DateTime MinDate { get; set; }
        
        public DateTime MinEligibilityDate { get; set; }

        public DateTime MaxEligibilityDate { get; set; }

        #endregion properties
    }
}
