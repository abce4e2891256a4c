/*
 * Holds one Railroad eligibility entry being edited, checked by RailroadEligibilityValidator. It
 * has the same coverage, person, plan and employer group fields as the Medicare view model, but
 * stores gender as a Sex object. Each data setter stores its value, notifies and re-runs Validate,
 * and CoverageType keeps IsDCoverageType in step. The constructor's order differs: it starts dirty
 * tracking before assigning the date bounds. It then seeds StartDate, EndDate and DateOfBirth with
 * today's date, and each of those seeding assignments triggers validation.
 */
namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    using System;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientInsurance.Models;
    using Brinotec.Modules.PatientInsurance.Validators;

    public class RailroadEligibilityViewModel : ValidatingViewModel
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
        private Sex gender;

        private EmployerGroupInsurance groupInsurance;
        #endregion fields

        public RailroadEligibilityViewModel()
        {
            // Runs before the validator is assigned; this setter only notifies, so no validation
            // is attempted yet.
            this.IsDCoverageType = false;
            this.Validator = new RailroadEligibilityValidator();
            // Dirty tracking starts here, so the bound and date assignments below all happen after
            // it has begun.
            this.BeginDirtyTracking();
            this.MinEligibilityDate = DateTime.Parse("1/1/1960");
            this.MaxEligibilityDate = DateTime.Today.AddYears(2);
            this.TodayDate = DateTime.Today;
            // The date is built from its parts, so it does not depend on the current culture.
            this.MinDate = new DateTime(1870, 12, 31);
            // These three assignments go through the validating setters, so Validate runs once per
            // line. A new instance therefore starts with its start, end and birth dates all equal
            // to today rather than the DateTime default.
            this.StartDate = DateTime.Today;
            this.EndDate = DateTime.Today;
            this.DateOfBirth = DateTime.Today;
        }

        #region public methods

        public bool IsViewModelValid()
        {
            // Returns the base Validate result, the same check the data setters run.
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
                // Case-sensitive: "D" sets the flag true, while "d", other codes, or null set it
                // false. The flag changes before the CoverageType notification is raised.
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
                // Setters do not compare with the current value, so assigning the same Plan again
                // still notifies and re-validates.
                this.plan = value;
                this.RaisePropertyChanged(() => this.Plan);
                this.Validate();
            }
        }

        public Sex Gender
        {
            get
            {
                return this.gender;
            }

            set
            {
                // A null Gender is ignored: the previous value stays and no notification or
                // validation happens, so assigning null cannot clear a gender once one is set.
                if (value != null)
                {
                    this.gender = value;
                    this.RaisePropertyChanged(() => this.Gender);
                    this.Validate();
                }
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
        /// These bounds are plain auto-properties set once in the constructor. Reassigning them
        /// raises no notification or validation, and none of them moves if the instance outlives
        /// the day it was built.
        /// </summary>
        public DateTime MinDate { get; set; }

        public DateTime TodayDate { get; set; }

        public DateTime MinEligibilityDate { get; set; }

        public DateTime MaxEligibilityDate { get; set; }

        #endregion properties
    }
}
