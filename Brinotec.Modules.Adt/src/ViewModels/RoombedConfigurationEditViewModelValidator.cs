/*
 * Validation rules for editing a single room bed. The name is required, must be 3 to 15 characters
 * and must be in ROOM-BED form. A description is required, and a bed phone, when given, must be 4
 * to 8 characters.
 */
using FluentValidation;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.Shared;
using System.Linq;
using FluentValidation.Results;
using Brinotec.Modules.Adt.Shared.Models;


namespace Brinotec.Modules.Adt.ViewModels
{
    public class RoombedConfigurationEditViewModelValidator : AbstractValidator<RoombedConfigurationEditViewModel>
    {
        public RoombedConfigurationEditViewModelValidator()
        {
            RuleFor(x => x.Name)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField)
                .Length(3,15).WithMessage(ValidationResources.RequiredStringRange).WithName("Name");

            RuleFor(x => x.DescriptionId)
                .NotEmpty().WithMessage(ValidationResources.RequiredField)
                .NotNull().WithMessage(ValidationResources.RequiredField).WithName("Description");

            // Null or whitespace-only phone values skip the length rule, so the field is optional.
            RuleFor(x => x.BedPhone)
                .Length(4,8).When(viewModel =>
                {return !string.IsNullOrWhiteSpace(viewModel.BedPhone);})
                .WithMessage(ValidationResources.StringRange).WithName("Bed Phone");
           
            // Custom adds the failure returned by BedNameValidation, or nothing when it returns
            // null.
            this.Custom(x => BedNameValidation(x.Name));
        }

      
        /// <summary>
        /// A null name returns no failure here because the NotNull rule reports it. For example,
        /// "101" and "101-" fail and "101-A" passes. An empty string fails at the dash check, so
        /// Last is never reached on an empty name.
        /// </summary>
        static ValidationFailure BedNameValidation(string bedName)
        {
            if (bedName == null) return null;
            if (bedName.Contains('-') == false)
            {
                return new ValidationFailure("Name", "Enter a ROOM-BED designation in 'ROOM-BED' format.  If building must be included in designation it should be appended to the end, i.e., 'D101-A-6'.  [3-15 CHARACTERS ONLY]");
            }

            if (bedName.Last() == '-')
            {
                return new ValidationFailure("Name", "Enter a ROOM-BED designation in 'ROOM-BED' format.  If building must be included in designation it should be appended to the end, i.e., 'D101-A-6'.  [3-15 CHARACTERS ONLY]");                
            }

            return null;
        }

    }

}
