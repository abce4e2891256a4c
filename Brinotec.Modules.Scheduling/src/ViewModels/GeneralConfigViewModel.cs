/*
 * Holds the editable general settings of one clinic and checks them with the FluentValidation
 * validator declared below. Every property setter stores its value and raises a change
 * notification. The setters of values the rules depend on also call Validate(), so errors refresh
 * as the user edits. Choosing a division through SelectedDivision feeds its ID into DivisionId,
 * which is the value the rules check. Callers start dirty tracking with BeginTracking once values
 * are loaded, then query Dirty() and Valid().
 */
using System;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using FluentValidation;
using Brinotec.Modules.Scheduling.Resources;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// The general tab of the clinic configuration: the clinic's names, codes, division and
    /// dates (sent as ConfigureGeneralClinicParameters).
    /// </summary>
    public class GeneralConfigViewModel : EditViewModel
    {
        private string name;
        private string abbreviation;
        private string telephone;
        private string physicalLocation;
        private bool multipleClinicCodesUsed;
        private bool? prohibitAccessToClinic;
        private bool nonCountClinic;
        private bool includeOnFileRoomLists;
        private bool clinicMeetsAtThisFacility;
        private DateTime? inactivateDate;
        private DateTime? reactivateDate;
        private string creditStopCodeId;
        private string divisionId;
        private long institutionId;
        private string principalClinicId;
        private string serviceId;
        private string stopCodeId;
        private string treatingSpecialtyId;
        private MedicalCenterDivision selectedDivision;

        public GeneralConfigViewModel()
        {
            // Each view model gets its own validator instance, which holds the rules for Name,
            // Abbreviation, DivisionId, StopCodeId and ReactivateDate.
            Validator = new GeneralConfigViewModelValidator();
            ShouldCloseOnDivisionChange = false;
        }

        public string Name
        {
            get { return name; }
            // Name has a rule (required, 2 to 30 characters), so its setter revalidates. The
            // setters that never call Validate() belong to values that no rule checks.
            set { name = value; RaisePropertyChanged(() => Name); Validate(); }
        }

        public string Abbreviation
        {
            get { return abbreviation; }
            // Abbreviation allows 1 to 7 characters: "ABCDEFG" passes, and an eighth character
            // fails the length rule.
            set { abbreviation = value; RaisePropertyChanged(() => Abbreviation); Validate(); }
        }

        public string Telephone
        {
            get { return telephone; }
            set { telephone = value; RaisePropertyChanged(() => Telephone); Validate(); }
        }

        public string PhysicalLocation
        {
            get { return physicalLocation; }
            set { physicalLocation = value; RaisePropertyChanged(() => PhysicalLocation); Validate(); }
        }

        public bool MultipleClinicCodesUsed
        {
            get { return multipleClinicCodesUsed; }
            set { multipleClinicCodesUsed = value; RaisePropertyChanged(() => MultipleClinicCodesUsed); }
        }

        public bool? ProhibitAccessToClinic
        {
            get { return prohibitAccessToClinic; }
            set { prohibitAccessToClinic = value; RaisePropertyChanged(() => ProhibitAccessToClinic); }
        }

        public bool NonCountClinic
        {
            get { return nonCountClinic; }
            set { nonCountClinic = value; RaisePropertyChanged(() => NonCountClinic); }
        }

        public bool IncludeOnFileRoomLists
        {
            get { return includeOnFileRoomLists; }
            set { includeOnFileRoomLists = value; RaisePropertyChanged(() => IncludeOnFileRoomLists); }
        }

        public bool ClinicMeetsAtThisFacility
        {
            get { return clinicMeetsAtThisFacility; }
            set { clinicMeetsAtThisFacility = value; RaisePropertyChanged(() => ClinicMeetsAtThisFacility); }
        }

        public DateTime? InactivateDate
        {
            get { return inactivateDate; }
            // Revalidates even though no rule targets InactivateDate, because the ReactivateDate
            // rule compares against it. Changing only this date can make that rule pass or fail.
            set { inactivateDate = value; RaisePropertyChanged(() => InactivateDate); Validate(); }
        }

        public DateTime? ReactivateDate
        {
            get { return reactivateDate; }
            set { reactivateDate = value; RaisePropertyChanged(() => ReactivateDate); Validate(); }
        }

        public string CreditStopCodeId
        {
            get { return creditStopCodeId; }
            set { creditStopCodeId = value; RaisePropertyChanged(() => CreditStopCodeId); }
        }

        public string DivisionId
        {
            get { return divisionId; }
            // Also set by the SelectedDivision setter, so the required Division rule reacts to the
            // selection.
            set { divisionId = value; RaisePropertyChanged(() => DivisionId); Validate(); }
        }

        /// <summary>
        /// The institution of the clinic's division; -1 when the clinic has none.
        /// </summary>
        public long InstitutionId
        {
            get { return institutionId; }
            set { institutionId = value; RaisePropertyChanged(() => InstitutionId); }
        }

        public string PrincipalClinicId
        {
            get { return principalClinicId; }
            set { principalClinicId = value; RaisePropertyChanged(() => PrincipalClinicId); }
        }

        public string ServiceId
        {
            get { return serviceId; }
            set { serviceId = value; RaisePropertyChanged(() => ServiceId); }
        }

        public string StopCodeId
        {
            get { return stopCodeId; }
            // StopCodeId is validated as the required "Clinic Code" field.
            set { stopCodeId = value; RaisePropertyChanged(() => StopCodeId); Validate(); }
        }

        public string TreatingSpecialtyId
        {
            get { return treatingSpecialtyId; }
            set { treatingSpecialtyId = value; RaisePropertyChanged(() => TreatingSpecialtyId); }
        }

        public MedicalCenterDivision SelectedDivision
        {
            get { return selectedDivision; }
            set
            {
                selectedDivision = value;
                RaisePropertyChanged(() => SelectedDivision);
                // A null selection clears DivisionId, which fails the required Division rule.
                // Otherwise the division's ID becomes the value that is validated and kept.
                DivisionId = value != null ? value.ID : null;
            }
        }

        public void BeginTracking()
        {
            // Public entry to the base class's dirty tracking, for callers that fill the
            // properties first and then start tracking.
            BeginDirtyTracking();
        }

        public bool Dirty()
        {
            return IsDirty;
        }

        public bool Valid()
        {
            // Returns the bool result of Validate(), so a caller can check the whole view model in
            // one call.
            return Validate();
        }
    }

    /// <summary>
    /// Rules checked for GeneralConfigViewModel. Each WithName gives the field label used in the
    /// messages, and each NotEmpty rejects null or empty strings.
    /// </summary>
    public class GeneralConfigViewModelValidator : AbstractValidator<GeneralConfigViewModel>
    {
        public GeneralConfigViewModelValidator()
        {
            // A one-character name is not empty but fails Length(2, 30) and gets the
            // RequiredStringRange message. A 31-character name fails the same way.
            RuleFor(viewModel => viewModel.Name).NotEmpty().WithMessage(ValidationResources.RequiredField).Length(2, 30).WithMessage(ValidationResources.RequiredStringRange).WithName("Name");
            RuleFor(viewModel => viewModel.Abbreviation).NotEmpty().WithMessage(ValidationResources.RequiredField).Length(1, 7).WithMessage(ValidationResources.RequiredStringRange).WithName("Abbreviation");
            RuleFor(viewModel => viewModel.DivisionId).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Division");
            RuleFor(viewModel => viewModel.StopCodeId).NotEmpty().WithMessage(ValidationResources.RequiredField).WithName("Clinic Code");
            // Passes when either date is missing. With both set, a reactivate date equal to the
            // inactivate date passes, and one a day earlier fails with the
            // ValueGreaterThanOrEqualTo message naming both fields.
            RuleFor(viewModel => viewModel.ReactivateDate)
                .Must((viewModel, value) => !value.HasValue || !viewModel.InactivateDate.HasValue || value.Value >= viewModel.InactivateDate.Value)
                .WithMessage(ValidationResources.ValueGreaterThanOrEqualTo, "Reactivate Date", "Inactivate Date")
                .WithName("Reactivate Date");
        }
    }
}
