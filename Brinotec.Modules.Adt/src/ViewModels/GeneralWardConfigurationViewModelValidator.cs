/*
 * Validates the general ward configuration form model before it is accepted. Fixed rules cover the
 * ward's name, abbreviation, division, nursing service and print order. Eleven custom rules
 * compare each bed-type count on the model with the bed count in its authorization records. Each
 * custom rule calls the one helper with a two-letter bed-type code, and the helper filters the
 * model's AuthorizationDates by that code and picks the matching count property in its switch.
 * Every code is checked on its own, so one form can report several bed-type errors at once, but at
 * most one per code.
 */
using System.Linq;
using FluentValidation;
using FluentValidation.Results;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// Rules are registered once in the constructor, and FluentValidation evaluates all of them
    /// each time Validate is called on a model instance.
    /// </summary>
    public class GeneralWardConfigurationViewModelValidator : AbstractValidator<GeneralWardConfigurationViewModel>
    {
        public GeneralWardConfigurationViewModelValidator()
        {
            // NotEmpty and NotNull both carry the same required message. Length is inclusive, so
            // "A" (1 character) and a 31-character name fail, while names of 2 or 30 characters
            // pass. WithName sets the display name used in message placeholders.
            RuleFor(x => x.Name).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).Length(2, 30).WithMessage(ValidationResources.RequiredStringRange).WithName("Name");
            // Same pattern as Name with a tighter inclusive range of 2 to 5: "W" fails, "WARD"
            // passes and "WARD12" (6 characters) fails.
            RuleFor(x => x.Abbreviation).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).Length(2, 5).WithMessage(ValidationResources.RequiredStringRange).WithName("Abbreviation");
            // NotEmpty also rejects a default value, so an unset identifier fails here even when
            // it is not null.
            RuleFor(x => x.DivisionId).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Division");
            RuleFor(x => x.NServId).NotEmpty().WithMessage(ValidationResources.RequiredField).NotNull().WithMessage(ValidationResources.RequiredField).WithName("Nursing Service");
            // Both bounds are exclusive: 0 and 10000 fail, while 1 and 9999 pass. The two trailing
            // strings on each WithMessage are passed as format arguments into the resource text.
            RuleFor(x => x.PrintOrder).GreaterThan(0.0).WithMessage(ValidationResources.ValueGreaterThan, "Print Order is required and", "0").LessThan(10000.0).WithMessage(ValidationResources.ValueLessThan, "Print Order is required and", "10000").WithName("Print Order");

            // Each code gets its own Custom rule, so a failure for one bed type does not stop the
            // others from being checked. When a type is valid the helper returns null, which adds
            // no failure. A new bed type needs both a line here and a matching case in the helper,
            // because a code with no case falls through the switch and passes.
            this.Custom(viewModel => CheckNumberOfBeds(viewModel, "AM"));
            this.Custom(viewModel => CheckNumberOfBeds(viewModel, "AS"));
            this.Custom(viewModel => CheckNumberOfBeds(viewModel, "PM"));
            this.Custom(viewModel => CheckNumberOfBeds(viewModel, "PS"));
            this.Custom(viewModel => CheckNumberOfBeds(viewModel, "OB"));
            this.Custom(viewModel => CheckNumberOfBeds(viewModel, "NB"));
            this.Custom(viewModel => CheckNumberOfBeds(viewModel, "TB"));
            this.Custom(viewModel => CheckNumberOfBeds(viewModel, "AL"));
            this.Custom(viewModel => CheckNumberOfBeds(viewModel, "MH"));
            this.Custom(viewModel => CheckNumberOfBeds(viewModel, "IC"));
            this.Custom(viewModel => CheckNumberOfBeds(viewModel, "PC"));
        }

        /// <summary>
        /// Returns the first failure found for the given bed type, or null. Each case runs its
        /// checks in a fixed order: a nonzero count with no authorization, then a count above the
        /// authorized number, then a negative count.
        /// </summary>
        private static ValidationFailure CheckNumberOfBeds(GeneralWardConfigurationViewModel viewModel, string bedTypeCode)
        {
            // The filter runs before the switch, so every case works from the same list. Only the
            // first matching record, at index 0, supplies the authorized bed count, and any later
            // records with the same code are not consulted.
            var authorizationDatesOfBedType = viewModel.AuthorizationDates.Where(x => x.BedType.Code == bedTypeCode).ToList();
            // Filled with the bed-type label, for example "No Adult Medical Beds have been
            // authorized. The value must be 0."
            const string insufficientBedsErrorMessage = "No {0} Beds have been authorized. The value must be 0.";

            // The switch only chooses which count property and label to use, since the list above
            // already holds just the records for this code.
            switch (bedTypeCode)
            {
                case "AM":
                    // With no record for this code, any count other than 0 is rejected here,
                    // including a negative one. A count of 0 passes, and the later checks are
                    // skipped because they require records.
                    if (authorizationDatesOfBedType.Count == 0 && viewModel.NumberOfAdultMedicalBeds != 0)
                        return new ValidationFailure("NumberOfAdultMedicalBeds", string.Format(insufficientBedsErrorMessage, "Adult Medical"));

                    // Example: the first AM record authorizes 12 beds. A count of 15 fails with 12
                    // formatted into the message, while 12 passes because the comparison is
                    // strict.
                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfAdultMedicalBeds > authorizationDatesOfBedType[0].NumberOfBeds)
                        return new ValidationFailure("NumberOfAdultMedicalBeds", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Adult Medical Beds", authorizationDatesOfBedType[0].NumberOfBeds));

                    // Reached only when the count does not exceed the authorized number, so a
                    // value such as -1 with 12 authorized beds fails here.
                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfAdultMedicalBeds < 0)
                        return new ValidationFailure("NumberOfAdultMedicalBeds", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Adult Medical Beds", 0));

                    break;
                // Mirrors the AM case, reading the surgical count and reporting against its own
                // property name.
                case "AS":
                    if (authorizationDatesOfBedType.Count == 0 && viewModel.NumberOfAdultSurgicalBeds != 0)
                        return new ValidationFailure("NumberOfAdultSurgicalBeds", string.Format(insufficientBedsErrorMessage, "Adult Surgical"));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfAdultSurgicalBeds > authorizationDatesOfBedType[0].NumberOfBeds)
                        return new ValidationFailure("NumberOfAdultSurgicalBeds", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Adult Surgical Beds", authorizationDatesOfBedType[0].NumberOfBeds));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfAdultSurgicalBeds < 0)
                        return new ValidationFailure("NumberOfAdultSurgicalBeds", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Adult Surgical Beds", 0));

                    break;
                // This and the following cases repeat the AM pattern with their own count property
                // and label. Their no-authorization failure carries an empty property name.
                case "PM":
                    if (authorizationDatesOfBedType.Count == 0 && viewModel.NumberOfPediatricMedicalBeds != 0)
                        return new ValidationFailure("", string.Format(insufficientBedsErrorMessage, "Pediatric Medical"));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfPediatricMedicalBeds > authorizationDatesOfBedType[0].NumberOfBeds)
                        return new ValidationFailure("NumberOfPediatricMedicalBeds", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Pediatric Medical Beds", authorizationDatesOfBedType[0].NumberOfBeds));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfPediatricMedicalBeds < 0)
                        return new ValidationFailure("NumberOfPediatricMedicalBeds", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Pediatric Medical Beds", 0));

                    break;
                case "PS":
                    if (authorizationDatesOfBedType.Count == 0 && viewModel.NumberOfPediatricSurgicalBeds != 0)
                        return new ValidationFailure("", string.Format(insufficientBedsErrorMessage, "Pediatric Surgical"));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfPediatricSurgicalBeds > authorizationDatesOfBedType[0].NumberOfBeds)
                        return new ValidationFailure("NumberOfPediatricSurgicalBeds", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Pediatric Surgical Beds", authorizationDatesOfBedType[0].NumberOfBeds));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfPediatricSurgicalBeds < 0)
                        return new ValidationFailure("NumberOfPediatricSurgicalBeds", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Pediatric Surgical Beds", 0));

                    break;

                // Obstetric count compared with the first OB record; for example, 3 beds with 4
                // authorized passes, and 5 fails.
                case "OB":
                    if (authorizationDatesOfBedType.Count == 0 && viewModel.NumberOfObstetricBeds != 0)
                        return new ValidationFailure("", string.Format(insufficientBedsErrorMessage, "Obstetric"));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfObstetricBeds > authorizationDatesOfBedType[0].NumberOfBeds)
                        return new ValidationFailure("NumberOfObstetricBeds", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Obstetric Beds", authorizationDatesOfBedType[0].NumberOfBeds));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfObstetricBeds < 0)
                        return new ValidationFailure("NumberOfObstetricBeds", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Obstetric Beds", 0));
                    break;
                // Reads NumberOfNewbordBeds and reports it with the label "Newborn".
                case "NB":
                    if (authorizationDatesOfBedType.Count == 0 && viewModel.NumberOfNewbordBeds != 0)
                        return new ValidationFailure("", string.Format(insufficientBedsErrorMessage, "Newborn"));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfNewbordBeds > authorizationDatesOfBedType[0].NumberOfBeds)
                        return new ValidationFailure("NumberOfNewbordBeds", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Newborn Beds", authorizationDatesOfBedType[0].NumberOfBeds));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfNewbordBeds < 0)
                        return new ValidationFailure("NumberOfNewbordBeds", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Newborn Beds", 0));
                    break;
                // Tuberculosis count, checked in the same three steps against the first TB record.
                case "TB":
                    if (authorizationDatesOfBedType.Count == 0 && viewModel.NumberOfTuberculosisBeds != 0)
                        return new ValidationFailure("", string.Format(insufficientBedsErrorMessage, "Tuberculosis"));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfTuberculosisBeds > authorizationDatesOfBedType[0].NumberOfBeds)
                        return new ValidationFailure("NumberOfTuberculosisBeds", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Tuberculosis Beds", authorizationDatesOfBedType[0].NumberOfBeds));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfTuberculosisBeds < 0)
                        return new ValidationFailure("NumberOfTuberculosisBeds", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Tuberculosis Beds", 0));
                    break;
                // The AL code is checked against NumberOfSubstanceAbuseBeds, with the label
                // "Alcohol/Substance Abuse".
                case "AL":
                    if (authorizationDatesOfBedType.Count == 0 && viewModel.NumberOfSubstanceAbuseBeds != 0)
                        return new ValidationFailure("", string.Format(insufficientBedsErrorMessage, "Alcohol/Substance Abuse"));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfSubstanceAbuseBeds > authorizationDatesOfBedType[0].NumberOfBeds)
                        return new ValidationFailure("NumberOfSubstanceAbuseBeds", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Alcohol/Substance Abuse Beds", authorizationDatesOfBedType[0].NumberOfBeds));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfSubstanceAbuseBeds < 0)
                        return new ValidationFailure("NumberOfSubstanceAbuseBeds", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Alcohol/Substance Abuse Beds", 0));
                    break;
                // Mental health count, checked against the first MH record.
                case "MH":
                    if (authorizationDatesOfBedType.Count == 0 && viewModel.NumberOfMentalHealthBeds != 0)
                        return new ValidationFailure("", string.Format(insufficientBedsErrorMessage, "Mental Health"));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfMentalHealthBeds > authorizationDatesOfBedType[0].NumberOfBeds)
                        return new ValidationFailure("NumberOfMentalHealthBeds", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Mental Health Beds", authorizationDatesOfBedType[0].NumberOfBeds));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfMentalHealthBeds < 0)
                        return new ValidationFailure("NumberOfMentalHealthBeds", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Mental Health Beds", 0));
                    break;
                // The IC code is checked against NumberOfIcuScuBeds, with the label "Icu/Scu".
                case "IC":
                    if (authorizationDatesOfBedType.Count == 0 && viewModel.NumberOfIcuScuBeds != 0)
                        return new ValidationFailure("", string.Format(insufficientBedsErrorMessage, "Icu/Scu"));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfIcuScuBeds > authorizationDatesOfBedType[0].NumberOfBeds)
                        return new ValidationFailure("NumberOfIcuScuBeds", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Icu/Scu Beds", authorizationDatesOfBedType[0].NumberOfBeds));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfIcuScuBeds < 0)
                        return new ValidationFailure("NumberOfIcuScuBeds", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Icu/Scu Beds", 0));
                    break;
                // The PC code is checked against NumberOfPcuBeds, with the label "Pcu".
                case "PC":
                    if (authorizationDatesOfBedType.Count == 0 && viewModel.NumberOfPcuBeds != 0)
                        return new ValidationFailure("", string.Format(insufficientBedsErrorMessage, "Pcu"));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfPcuBeds > authorizationDatesOfBedType[0].NumberOfBeds)
                        return new ValidationFailure("NumberOfPcuBeds", string.Format(ValidationResources.ValueLessThanOrEqualTo, "Pcu Beds", authorizationDatesOfBedType[0].NumberOfBeds));

                    if (authorizationDatesOfBedType.Count != 0 && viewModel.NumberOfPcuBeds < 0)
                        return new ValidationFailure("NumberOfPcuBeds", string.Format(ValidationResources.ValueGreaterThanOrEqualTo, "Pcu Beds", 0));
                    break;
            }

            // Reached when the code matched a case and passed all three checks, or matched no case
            // at all. Null tells the Custom rule that this bed type produced no failure.
            return null;
        }
    }
}
