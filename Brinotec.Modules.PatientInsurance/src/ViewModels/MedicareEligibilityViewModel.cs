/*
 * Holds one Medicare eligibility entry being edited, with coverage, person, plan, gender and
 * employer group data, checked by MedicareEligibilityValidator. Every data setter stores its
 * value, raises a change notification and re-runs Validate, so the validation state follows each
 * edit. CoverageType also keeps IsDCoverageType in step. The constructor sets the flag, the
 * validator and the date bounds, then starts dirty tracking, so all of its own assignments come
 * before tracking begins.
 */
namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    using System;
    using System.Collections.Generic;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientInsurance.Models;
    using Brinotec.Modules.PatientInsurance.Validators;

    public class MedicareEligibilityViewModel : ValidatingViewModel
    {
        #region fields
        private bool canEditStartDate;
        private bool isDCoverageType;

        private string id;
        private DateTime startDate;
        private DateTime? endDate;
        private string coverageType;
        private string personCode;
        private string medicareName;
        private string idNumber;
        private DateTime? dateOfBirth;
        private Insurer plan;
        private string genderId;

        private EmployerGroupInsurance groupInsurance;
        
        #endregion fields

        public MedicareEligibilityViewModel()
        {
            // Setting false explicitly, rather than relying on the field default, also raises a
            // change notification for the flag.
            this.IsDCoverageType = false;
            // Assigned before any validating setter runs; the constructor itself sets no validated
            // property.
            this.Validator = new MedicareEligibilityValidator();
            // Built from year, month and day, so this lower bound does not depend on the current
            // culture.
            this.MinDate = new DateTime(1870, 12, 31);
            this.TodayDate = DateTime.Today;
            this.MinEligibilityDate = DateTime.Parse("1/1/1960");
            // The eligibility window runs from MinEligibilityDate up to two years after today,
            // fixed at construction.
            this.MaxEligibilityDate = DateTime.Today.AddYears(2);
            // Called last, after the validator and date bounds are set, so those assignments come
            // before tracking starts.
            this.BeginDirtyTracking();
        }

        #region public methods
        public bool IsViewModelValid()
        {
            // Returns the base Validate result, the same check the data setters run on each
            // change.
            return this.Validate();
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
                this.canEditStartDate = value;
                // Only notifies; changing this flag does not re-run validation.
                this.RaisePropertyChanged(() => this.CanEditStartDate);
            }
        }

        public bool IsDCoverageType
        {
            get
            {
                return this.isDCoverageType;
            }

            set
            {
                this.isDCoverageType = value;
                // Raises its own notification; it is also set from the CoverageType setter each
                // time a coverage type is assigned.
                this.RaisePropertyChanged(() => this.IsDCoverageType);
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
                // Case-sensitive string comparison: "D" gives true, while "d", any other code, or
                // null gives false. The flag is updated before CoverageType's own notification is
                // raised, so listeners see both values already in step.
                this.IsDCoverageType = value == "D";
                this.RaisePropertyChanged(() => this.CoverageType);
                this.Validate();
            }
        }

        public string PersonCode
        {
            get
            {
                return this.personCode;
            }

            set
            {
                this.personCode = value;
                this.RaisePropertyChanged(() => this.PersonCode);
                this.Validate();
            }
        }

        public string MedicareName
        {
            get
            {
                return this.medicareName;
            }

            set
            {
                this.medicareName = value;
                this.RaisePropertyChanged(() => this.MedicareName);
                this.Validate();
            }
        }

        public string IdNumber
        {
            get
            {
                return this.idNumber;
            }

            set
            {
                this.idNumber = value;
                this.RaisePropertyChanged(() => this.IdNumber);
                this.Validate();
            }
        }

        public DateTime? DateOfBirth
        {
            get
            {
                return this.dateOfBirth;
            }

            set
            {
                this.dateOfBirth = value;
                this.RaisePropertyChanged(() => this.DateOfBirth);
                this.Validate();
            }
        }

        public Insurer Plan
        {
            get
            {
                return this.plan;
            }

            set
            {
                // Like every data setter here, this assigns and notifies without comparing to the
                // current value. Setting the same Plan again therefore still raises a notification
                // and re-validates.
                this.plan = value;
                this.RaisePropertyChanged(() => this.Plan);
                this.Validate();
            }
        }

        public string GenderId
        {
            get
            {
                return this.genderId;
            }

            set
            {
                // Gender is kept here as an identifier string, and a null is stored and validated
                // like any other value.
                this.genderId = value;
                this.RaisePropertyChanged(() => this.GenderId);
                this.Validate();
            }
        }

        public EmployerGroupInsurance GroupInsurance
        {
            get
            {
                return this.groupInsurance;
            }

            set
            {
                this.groupInsurance = value;
                this.RaisePropertyChanged(() => this.GroupInsurance);
                this.Validate();
            }
        }

        /// <summary>
        /// These bounds and the eligibility list are plain auto-properties: assigning them raises
        /// no change notification and no validation.
        /// </summary>
        public DateTime TodayDate { get; set; }

        public DateTime MinDate { get; set; }
        
        public DateTime MinEligibilityDate { get; set; }

        public DateTime MaxEligibilityDate { get; set; }

        public List<MedicareEligibility> MedicareEligibilities { get; set; }

        #endregion properties
    }
}
