/*
 * Prism finds this module through its MEF export and calls Initialize, which registers one-way
 * maps in AutoMapper's static Mapper. They map the Medicare secondary payer questionnaire screen
 * to its DTO, Medicaid records and the Medicaid edit screen to their DTOs, and the private
 * insurance edit screen to its coverage DTO. Most questionnaire answers are chosen by ternary
 * chains that take the first filled source among the patient, the spouse and a family member. The
 * order of those checks therefore decides whose plan or employer wins when several are set.
 */
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance
{
    using System.Globalization;
    using AutoMapper;
    using Microsoft.Practices.Prism.Modularity;
    using Microsoft.Practices.Prism.MefExtensions.Modularity;
    using Brinotec.Common;
    using Brinotec.Common.Contracts;
    using Brinotec.Modules.PatientInsurance.Shared;
    using Brinotec.Modules.PatientInsurance.ViewModels;

    /// <summary>
    /// Exported through MEF so the Prism bootstrapper can find and load this module. Nothing else
    /// is needed for the maps below to be registered.
    /// </summary>
    [ModuleExport(typeof(PatientInsuranceModule))]
    public class PatientInsuranceModule : IModule
    {
        /// <summary>
        /// Registers the screen-to-record maps in AutoMapper's static Mapper when Prism loads the
        /// module. Any Mapper.Map call for these types that runs before this method will not find
        /// the configuration.
        /// </summary>
        public void Initialize()
        {
            // Worked example for part 6: when P6NoGhp is true, the insurer, policy number,
            // employer, subscriber, group and relationship all map to null. When it is false or
            // null, each takes the patient's own selection first, then the spouse's, then the
            // family member's, so with both SelectedGhpP6 and SelectedSpousesGhpP6 set, only the
            // patient's plan is reported. In part 5, P5RInsGhp is true when any 100-or-more flag
            // is set and null otherwise, never false, while P5RUsedEmployer is always true or
            // false. The transplant date passes only when its answer is true, and the dialysis and
            // training dates only when P6RecdMaintDialysisTreat is true.
            Mapper.CreateMap<MspQuestionaireViewModel, MspQuestionaireDto>()
                .ForMember(c => c.P4NameOfGhpSubscriber, m =>
                    m.MapFrom(s =>
                    (
                        (s.P4GhpBasedOnSelfEmp.HasValue)
                        && (s.P4GhpBasedOnSelfEmp.Value)
                        && (s.P4SelfEmploy20OrMore)
                    ) ? s.SelectedGhpP4.PolicyHolder.PolicyHolderName : null
                    ))
                .ForMember(c => c.P4GroupNameOrNumber, m =>
                    m.MapFrom(s =>
                    (
                        (s.SelectedGhpP4 != null)
                        && (s.P4SelfEmploy20OrMore)
                        && (s.SelectedGhpP4.PolicyHolder.Group != null)
                    ) ? s.SelectedGhpP4.PolicyHolder.Group.GroupNumber : null
                    ))
                .ForMember(c => c.P4RelationshipToSubscriber, m =>
                    m.MapFrom(s =>
                    (
                        (s.SelectedGhpP4 != null)
                        && (s.P4SelfEmploy20OrMore)
                        && (s.SelectedGhpP4.RelationshipToInsured != null)
                    ) ? s.SelectedGhpP4.RelationshipToInsured.Id : null
                    ))
                .ForMember(c => c.P4GhpBasedOnSpouseEmp, m =>
                    m.MapFrom(s =>
                        // yes to GHP based on spouse's employment
                        (
                            (s.P4GhpBasedOnSpouseEmp.HasValue)
                            && (s.P4GhpBasedOnSpouseEmp.Value)
                            && (s.P4SpouseEmploy20OrMore)
                        ) ? (bool?)true : s.P4GhpBasedOnSpouseEmp
                    ))
                .ForMember(c => c.P4NameOfGhpSubscriber, m =>
                    m.MapFrom(s =>
                        (
                            (s.P4GhpBasedOnSpouseEmp.HasValue)
                            && (s.P4GhpBasedOnSpouseEmp.Value)
                            && (s.P4SpouseEmploy20OrMore)
                        ) ? s.SelectedSpousesGhpP4.PolicyHolder.PolicyHolderName : (
                        (s.SelectedGhpP4 != null)
                        && (s.P4SelfEmploy20OrMore)
                        ) ? s.SelectedGhpP4.PolicyHolder.PolicyHolderName : null
                    ))
                .ForMember(c => c.P4GroupNameOrNumber, m =>
                    m.MapFrom(s =>
                        (
                            (s.SelectedGhpP4 != null)
                            && (s.P4SelfEmploy20OrMore)
                            && (s.SelectedGhpP4.PolicyHolder.Group != null)
                        ) ? s.SelectedGhpP4.PolicyHolder.Group.GroupNumber : (
                        (s.P4GhpBasedOnSpouseEmp.HasValue)
                        && (s.P4GhpBasedOnSpouseEmp.Value)
                        && (s.P4SpouseEmploy20OrMore)
                        && (s.SelectedSpousesGhpP4 != null)
                        && (s.SelectedSpousesGhpP4.PolicyHolder.Group != null)
                        ) ? s.SelectedSpousesGhpP4.PolicyHolder.Group.GroupNumber : null
                    ))
                .ForMember(c => c.P4RelationshipToSubscriber, m =>
                    m.MapFrom(s =>
                        (
                            (s.SelectedGhpP4 != null)
                            && (s.P4SelfEmploy20OrMore)
                            && (s.SelectedGhpP4.RelationshipToInsured != null)
                        ) ? s.SelectedGhpP4.RelationshipToInsured.Id : (
                        (s.P4GhpBasedOnSpouseEmp.HasValue)
                        && (s.P4GhpBasedOnSpouseEmp.Value)
                        && (s.P4SpouseEmploy20OrMore)
                        && (s.SelectedSpousesGhpP4 != null)
                        && (s.SelectedSpousesGhpP4.RelationshipToInsured != null)
                        ) ? s.SelectedSpousesGhpP4.RelationshipToInsured.Id : null
                    ))
                .ForMember(c => c.P5REmploymentStatus, m =>
                    m.MapFrom(s => s.P5AreYouCurrentlyEmployed))
                .ForMember(c => c.P5RetiredDate, m =>
                    m.MapFrom(s =>
                        (s.P5DateOfRetirement.HasValue) ? s.P5DateOfRetirement :
                        (s.P5SpousesDateOfRetirement.HasValue) ? s.P5SpousesDateOfRetirement :
                        s.P5DateOfRetirement
                    ))
                    .ForMember(c => c.P5NameOfEmployer, m =>
                    m.MapFrom(s =>
                    (
                        (s.P5AreYouCurrentlyEmployed.HasValue)
                        && (s.P5AreYouCurrentlyEmployed.Value)
                        && (s.SelectedEmployerP5 != null)
                    ) ? s.SelectedEmployerP5.ID.ToString(CultureInfo.InvariantCulture) : null
                    ))
                .ForMember(c => c.P5DateOfEmployment, m =>
                    m.MapFrom(s =>
                        (s.P5AreYouCurrentlyEmployed.HasValue)
                        && (s.P5AreYouCurrentlyEmployed.Value)
                        ? null : s.P5DateOfRetirement))
                .ForMember(c => c.P5RMultipleEmployment, m =>
                    m.MapFrom(s => s.P5IsSpouseEmployed || s.P5IsFmEmployed))
                .ForMember(c => c.P5NameOfEmployer, m =>
                    m.MapFrom(s => (
                        (s.P5IsSpouseEmployed) && (s.SelectedSpousesEmployerP5 != null)
                    ) ? s.SelectedSpousesEmployerP5.ID.ToString(CultureInfo.InvariantCulture) :
                    (
                        (s.P5IsFmEmployed) && (s.SelectedFamilyMbrEmployer != null)
                    ) ? s.SelectedFamilyMbrEmployer.ID.ToString(CultureInfo.InvariantCulture) :
                    (
                        (s.P5AreYouCurrentlyEmployed.HasValue)
                        && (s.P5AreYouCurrentlyEmployed.Value)
                        && (s.SelectedEmployerP5 != null)
                    ) ? s.SelectedEmployerP5.ID.ToString(CultureInfo.InvariantCulture) : null)
                ).ForMember(c => c.P5RUsedEmployer, m =>
                     m.MapFrom(s =>
                        (
                            (
                                (s.P5SpouseEmploys100OrMore)
                                    && (s.SelectedSpousesEmployerP5 != null)
                            ) || (
                                (s.P5FmEmploys100OrMore)
                                    && (s.SelectedFamilyMbrEmployer != null)
                            )
                        ) ? true : false)
                ).ForMember(c => c.P5RInsGhp, m =>
                     m.MapFrom(s =>
                        (
                            (s.P5GhpSelfEmploys100OrMore)
                            || (s.P5SpouseEmploys100OrMore)
                            || (s.P5FmEmploys100OrMore)
                         ) ? true : (bool?)null)
                ).ForMember(c => c.P5InsurerId, m =>
                    m.MapFrom(s =>
                        (s.P5GhpSelfEmploys100OrMore) && (s.SelectedGhpP5 != null) ?
                            s.SelectedGhpP5.Insurer.ID :
                        (s.P5SpouseEmploys100OrMore) && (s.SelectedSpousesGhpP5 != null) ?
                            s.SelectedSpousesGhpP5.Insurer.ID :
                        (s.P5FmEmploys100OrMore) && (s.SelectedFamilyMbrGhp != null) ?
                            s.SelectedFamilyMbrGhp.Insurer.ID : (long?)null
                ))
                .ForMember(c => c.P5PolicyNumber, m =>
                    m.MapFrom(s =>
                        (s.P5GhpSelfEmploys100OrMore) && (s.SelectedGhpP5 != null) ?
                            s.SelectedGhpP5.PolicyHolder.PolicyNumber :
                        (s.P5SpouseEmploys100OrMore) && (s.SelectedSpousesGhpP5 != null) ?
                            s.SelectedSpousesGhpP5.PolicyHolder.PolicyNumber :
                        (s.P5FmEmploys100OrMore) && (s.SelectedFamilyMbrGhp != null) ?
                            s.SelectedFamilyMbrGhp.PolicyHolder.PolicyNumber : null
                ))
                .ForMember(c => c.P5NameOfGhpSubscriber, m =>
                    m.MapFrom(s =>
                        (s.P5GhpSelfEmploys100OrMore) && (s.SelectedGhpP5 != null) ?
                            s.SelectedGhpP5.PolicyHolder.PolicyHolderName :
                        (s.P5SpouseEmploys100OrMore) && (s.SelectedSpousesGhpP5 != null) ?
                            s.SelectedSpousesGhpP5.PolicyHolder.PolicyHolderName :
                        (s.P5FmEmploys100OrMore) && (s.SelectedFamilyMbrGhp != null) ?
                            s.SelectedFamilyMbrGhp.PolicyHolder.PolicyHolderName : null
                ))
                .ForMember(c => c.P5GroupNameOrNumber, m =>
                    m.MapFrom(s =>
                        (s.P5GhpSelfEmploys100OrMore) && (s.SelectedGhpP5 != null) ?
                            (s.SelectedGhpP5.PolicyHolder.Group == null) ? null :
                            s.SelectedGhpP5.PolicyHolder.Group.GroupNumber :
                        (s.P5SpouseEmploys100OrMore) && (s.SelectedSpousesGhpP5 != null) ?
                            (s.SelectedSpousesGhpP5.PolicyHolder.Group == null) ? null :
                            s.SelectedSpousesGhpP5.PolicyHolder.Group.GroupNumber :
                        (s.P5FmEmploys100OrMore) && (s.SelectedFamilyMbrGhp != null) ?
                            (s.SelectedFamilyMbrGhp.PolicyHolder.Group == null) ? null :
                            s.SelectedFamilyMbrGhp.PolicyHolder.Group.GroupNumber : null
                ))
                .ForMember(c => c.P5RelationshipToSubscriber, m =>
                    m.MapFrom(s =>
                        (s.P5GhpSelfEmploys100OrMore) && (s.SelectedGhpP5 != null) ?
                            (s.SelectedGhpP5.RelationshipToInsured == null) ? null :
                            s.SelectedGhpP5.RelationshipToInsured.Id :
                        (s.P5SpouseEmploys100OrMore) && (s.SelectedSpousesGhpP5 != null) ?
                            (s.SelectedSpousesGhpP5.RelationshipToInsured == null) ? null :
                            s.SelectedSpousesGhpP5.RelationshipToInsured.Id :
                        (s.P5FmEmploys100OrMore) && (s.SelectedFamilyMbrGhp != null) ?
                            (s.SelectedFamilyMbrGhp.RelationshipToInsured == null) ? null :
                            s.SelectedFamilyMbrGhp.RelationshipToInsured.Id : null
                ))
                .ForMember(c => c.P6NoGhp, m =>
                    m.MapFrom(s => s.P6NoGhp.HasValue && s.P6NoGhp.Value)
                ).ForMember(c => c.P6InsurerId, m =>
                    m.MapFrom(s => (s.P6NoGhp.HasValue && s.P6NoGhp.Value) ? (long?)null :
                    (s.SelectedGhpP6 != null) ?
                        s.SelectedGhpP6.Insurer.ID :
                    (s.SelectedSpousesGhpP6 != null) ?
                        s.SelectedSpousesGhpP6.Insurer.ID :
                    (s.SelectedFamilyMbrGhpP6 != null) ?
                        s.SelectedFamilyMbrGhpP6.Insurer.ID : (long?)null))
                .ForMember(c => c.P6PolicyNumber, m =>
                    m.MapFrom(s => (s.P6NoGhp.HasValue && s.P6NoGhp.Value) ? null :
                    (s.SelectedGhpP6 != null) ?
                        s.SelectedGhpP6.PolicyHolder.PolicyNumber :
                    (s.SelectedSpousesGhpP6 != null) ?
                        s.SelectedSpousesGhpP6.PolicyHolder.PolicyNumber :
                    (s.SelectedFamilyMbrGhpP6 != null) ?
                        s.SelectedFamilyMbrGhpP6.PolicyHolder.PolicyNumber : null))
                .ForMember(c => c.P6NameOfEmployer, m =>
                    m.MapFrom(s => s.P6NoGhp.HasValue ?
                        s.P6NoGhp.Value ? null :
                        (s.SelectedEmployerP6 != null) ?
                            s.SelectedEmployerP6.ID.ToString() :
                        (s.SelectedSpousesEmployerP6 != null) ?
                            s.SelectedSpousesEmployerP6.ID.ToString() :
                        (s.SelectedFamilyMbrEmployerP6 != null) ?
                            s.SelectedFamilyMbrEmployerP6.ID.ToString() : null :
                    (s.SelectedEmployerP6 != null) ?
                        s.SelectedEmployerP6.ID.ToString() :
                    (s.SelectedSpousesEmployerP6 != null) ?
                        s.SelectedSpousesEmployerP6.ID.ToString() :
                    (s.SelectedFamilyMbrEmployerP6 != null) ?
                        s.SelectedFamilyMbrEmployerP6.ID.ToString() : null))
                .ForMember(c => c.P6NameOfGhpSubscriber, m =>
                    m.MapFrom(s => s.P6NoGhp.HasValue ?
                        s.P6NoGhp.Value ? null :
                        (s.SelectedGhpP6 != null) ?
                            s.SelectedGhpP6.PolicyHolder.PolicyHolderName :
                        (s.SelectedSpousesGhpP6 != null) ?
                            s.SelectedSpousesGhpP6.PolicyHolder.PolicyHolderName :
                        (s.SelectedFamilyMbrGhpP6 != null) ?
                            s.SelectedFamilyMbrGhpP6.PolicyHolder.PolicyHolderName : null :
                    (s.SelectedGhpP6 != null) ?
                        s.SelectedGhpP6.PolicyHolder.PolicyHolderName :
                    (s.SelectedSpousesGhpP6 != null) ?
                        s.SelectedSpousesGhpP6.PolicyHolder.PolicyHolderName :
                    (s.SelectedFamilyMbrGhpP6 != null) ?
                        s.SelectedFamilyMbrGhpP6.PolicyHolder.PolicyHolderName : null))
                .ForMember(c => c.P6GroupNameOrNumber, m =>
                    m.MapFrom(s => s.P6NoGhp.HasValue ?
                        s.P6NoGhp.Value ? null :
                        (s.SelectedGhpP6 != null) && (s.SelectedGhpP6.PolicyHolder.Group != null) ?
                            s.SelectedGhpP6.PolicyHolder.Group.GroupNumber :
                        (s.SelectedSpousesGhpP6 != null) && (s.SelectedSpousesGhpP6.PolicyHolder.Group != null) ?
                            s.SelectedSpousesGhpP6.PolicyHolder.Group.GroupNumber :
                        (s.SelectedFamilyMbrGhpP6 != null) && (s.SelectedFamilyMbrGhpP6.PolicyHolder.Group != null) ?
                            s.SelectedFamilyMbrGhpP6.PolicyHolder.Group.GroupNumber : null :
                    (s.SelectedGhpP6 != null) && (s.SelectedGhpP6.PolicyHolder.Group != null) ?
                        s.SelectedGhpP6.PolicyHolder.Group.GroupNumber :
                    (s.SelectedSpousesGhpP6 != null) && (s.SelectedSpousesGhpP6.PolicyHolder.Group != null) ?
                        s.SelectedSpousesGhpP6.PolicyHolder.Group.GroupNumber :
                    (s.SelectedFamilyMbrGhpP6 != null) && (s.SelectedFamilyMbrGhpP6.PolicyHolder.Group != null) ?
                        s.SelectedFamilyMbrGhpP6.PolicyHolder.Group.GroupNumber : null))
                .ForMember(c => c.P6RelationshipToSubscriber, m =>
                    m.MapFrom(s => s.P6NoGhp.HasValue ?
                        s.P6NoGhp.Value ? null :
                        (s.SelectedGhpP6 != null) && (s.SelectedGhpP6.RelationshipToInsured != null) ?
                            s.SelectedGhpP6.RelationshipToInsured.Id :
                        (s.SelectedSpousesGhpP6 != null) && (s.SelectedSpousesGhpP6.RelationshipToInsured != null) ?
                            s.SelectedSpousesGhpP6.RelationshipToInsured.Id :
                        (s.SelectedFamilyMbrGhpP6 != null) && (s.SelectedFamilyMbrGhpP6.RelationshipToInsured != null) ?
                            s.SelectedFamilyMbrGhpP6.RelationshipToInsured.Id : null :
                    (s.SelectedGhpP6 != null) && (s.SelectedGhpP6.RelationshipToInsured != null) ?
                        s.SelectedGhpP6.RelationshipToInsured.Id :
                    (s.SelectedSpousesGhpP6 != null) && (s.SelectedSpousesGhpP6.RelationshipToInsured != null) ?
                        s.SelectedSpousesGhpP6.RelationshipToInsured.Id :
                    (s.SelectedFamilyMbrGhpP6 != null) && (s.SelectedFamilyMbrGhpP6.RelationshipToInsured != null) ?
                        s.SelectedFamilyMbrGhpP6.RelationshipToInsured.Id : null))
                .ForMember(c => c.P6RecdKidneyTransplant, m =>
                    m.MapFrom(s => s.P6RecdKidneyTransplant))
                .ForMember(c => c.P6TransplantDate, m =>
                    m.MapFrom(s => (s.P6RecdKidneyTransplant.HasValue && s.P6RecdKidneyTransplant.Value) ?
                        s.P6DateOfTransplant : null))
                .ForMember(c => c.P6RecdMaintDialysisTreat, m =>
                    m.MapFrom(s => s.P6RecdMaintDialysisTreat))
                .ForMember(c => c.P6DialysisDate, m =>
                    m.MapFrom(s => (s.P6RecdMaintDialysisTreat.HasValue && s.P6RecdMaintDialysisTreat.Value) ?
                        s.P6DateDialysisBegan : null))
                .ForMember(c => c.P6Known3MonthTrainingStartDate, m =>
                    m.MapFrom(s => (s.P6RecdMaintDialysisTreat.HasValue && s.P6RecdMaintDialysisTreat.Value) ?
                        s.P6DateTrainingStarted : null))
                .ForMember(c => c.P6EsCareEntitled30MoPeriod, m =>
                    m.MapFrom(s => s.P6Within30MonthPeriod))
                .ForMember(c => c.P6CurrentlyMcrBasedOnAge, m =>
                    m.MapFrom(s => s.P6McrBasedOnAgeEsrdDisabil))
                .ForMember(c => c.P6InitialEligibilityDate, m =>
                    m.MapFrom(s => s.P6InitEntitlementToMcr))
                .ForMember(c => c.P6WillApplyMcrDueToAge, m =>
                    m.MapFrom(s => s.P6WorkAgedOrDisabApply));
                // PlanName stores the plan's ID rather than a name, and 0 when no plan is set.
                // InsurerCoverageId and InsurerId both receive the same insurer ID, and both are
                // null when there is no insurer.
                Mapper.CreateMap<MedicaidEligible, MedicaidEligibleDto>()
                .ForMember(c => c.PlanName, m => m.MapFrom(
                    plan => (plan.Plan != null) ? plan.Plan.ID : 0)
                ).ForMember(c => c.InsurerCoverageId, m => m.MapFrom(
                    plan => plan.Insurer != null ? plan.Insurer.ID : (long?)null)
                ).ForMember(c => c.InsurerId, m => m.MapFrom(
                    plan => plan.Insurer != null ? plan.Insurer.ID : (long?)null)
                );


            // InsurerCoverageId is null when no insurer is selected. SelectedInsurerEligibilityId
            // is filled from the patient's Sex Id, and is null only when PatientInformation itself
            // is null.
            Mapper.CreateMap<MedicaidEditViewModel, MedicaidCoverageDto>()
            .ForMember(c => c.InsurerCoverageId, m => m.MapFrom
                (map => map.SelectedInsurer == null ? (long?)null : map.SelectedInsurer.ID))
            .ForMember(c => c.SelectedInsurerEligibilityId, m => m.MapFrom
                (map => map.PatientInformation == null ? null : map.PatientInformation.Sex.Id));

            // An empty or whitespace-only InsuranceId is stored as null, so the record never holds
            // blank text. For example, "  " becomes null, while "A1" is kept as typed, including
            // any surrounding spaces.
            Mapper.CreateMap<PrivateInsuranceEditViewModel, PrivateInsuranceCoverageDto>()
    .ForMember(c => c.SelectedInsurerEligibilityId,
        m => m.MapFrom(map =>
            string.IsNullOrWhiteSpace(map.InsuranceId)
                ? null
                : map.InsuranceId));
        }
    }
}
