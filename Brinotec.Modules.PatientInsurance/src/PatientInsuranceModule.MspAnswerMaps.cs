/*
 * Moves insurance data between stored records and screen models by registering AutoMapper maps for
 * Medicare and railroad eligibility, their edit screens, the Msp short survey and questionnaire,
 * insurer and plan lookups, and people, then binding six screens to Prism regions.
 * Eligibility-screen maps keep only an explicit Yes and turn anything else into null, while
 * edit-screen maps store a definite Yes or No. Which screen saves therefore decides how an
 * unanswered question is recorded. Every map goes into AutoMapper's static configuration, which
 * all later Mapper.Map calls in the process read, alongside two global bool?/DateTime? converters
 * and several same-type copy maps.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using AutoMapper;
using Brinotec.Common.Shared;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientProfile.Shared.ViewModels;
using Brinotec.Modules.PatientInsurance.Views;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Constants;
using Brinotec.Client.Infrastructure.Enums;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Cirrious.FluentDateTime;
using Brinotec.Common.Models;
using Person = Brinotec.Common.Models.Person;
using InsuranceCompany = Brinotec.Modules.PatientInsurance.Models.InsuranceCompany;
using InsurancePlan = Brinotec.Modules.PatientInsurance.ViewModels.InsurancePlan;

namespace Brinotec.Modules.PatientInsurance
{
    [ModuleExport(typeof(PatientInsuranceModule))]
    public partial class PatientInsuranceModule : IModule
    {
        /// <summary>
        /// All AutoMapper maps are registered globally before the views are attached to regions.
        /// Views that map data as soon as they load then find their maps already in place.
        /// </summary>
        public void Initialize()
        {
            // Stored answers reach the screen only when they are exactly Yes. A stored No shows as
            // unanswered (null), so a later save through the reverse map writes null back instead
            // of No.
            Mapper.CreateMap<MedicareEligibility, MedicareEligibilityViewModel>()
                .ForMember(d => d.P1ReceivingBlBenefits, m =>
                    m.MapFrom(s => s.YourBlackLungBenefits == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P1DateBlackLungBenefitsBegan, m => m.MapFrom(s => s.YourBlackLungBenefitsStartDate))
                .ForMember(d => d.P1ServicesPaidByGovtProgram, m =>
                    m.MapFrom(s => s.P1SpouseReceiving == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P1HasTheDvaAgreedToPay, m => m.MapFrom(s => s.P1AgreedToPay == YesNo.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.P1WasThisWorkRelated, m =>
                    m.MapFrom(s => s.WorkRelated == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P1DateOfInjuryIllness, m => m.MapFrom(s => s.WorkRelatedDate))
                .ForMember(d => d.P1PatientsWorkmansCompensationCarrier, m => m.MapFrom(s => s.JobRelatedIllnessUnion))
                .ForMember(d => d.P1PatientsPolicyOrIdNumber, m => m.MapFrom(s => s.JobRelatedIllnessPolicyNumber))
                .ForMember(d => d.P1PatientsEmployerAtTimeOfInjuryIllness, m => m.MapFrom(s => s.JobRelatedIllnessOwner))

                .ForMember(d => d.P2WasThisNonWorkRelated, m => m.MapFrom(s =>
                    s.OtherIllnessRelated == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P2DateOfAccident, m => m.MapFrom(s => s.OtherIllnessDate))
                .ForMember(d => d.P2WasAnotherPartyResponsible, m =>
                    m.MapFrom(s => s.IllnessRelatedJobInsured == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P2ClaimNumber, m => m.MapFrom(s => s.IllnessRelatedJobClaimNumber))

                .ForMember(d => d.P3ReasonE, m =>
                    m.MapFrom(s => s.ReasonLineE == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P3ReasonA, m => m.MapFrom(s => s.ReasonLineA == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.P3ReasonD, m => m.MapFrom(s => s.ReasonLineD == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null))

                .ForMember(d => d.P4AreYouCurrentlyEmployed, m =>
                    m.MapFrom(s => s.CurrentlyEmployed == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4AreYouCurrentlyEntitledToWorkersComp, m =>
                    m.MapFrom(s => s.WorkersCompBenefits == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4CompanyNameYou, m => m.MapFrom(s => s.EmployerName))
                .ForMember(d => d.P4AddressYou, m => m.MapFrom(s => s.EmployerStreetAddress))
                .ForMember(d => d.P4AreThereOthersEmployedAtThisLocationYou, m =>
                    m.MapFrom(s => s.AlsoEmployedAtThisLocation == YesNo.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4NumberOfPeopleEmployedThisAddressYou, m =>
                    m.MapFrom(s => s.AlsoEmployedAtThisLocationHowMany)
                )
                .ForMember(d => d.P4DateOfRetirementYou, m => m.MapFrom(s => s.DateYouRetire))

                .ForMember(d => d.P4IsSpouseCurrentlyEmployed, m =>
                    m.MapFrom(s => s.SpouseCurrentlyEmployed == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4AreYouCurrentlyEntitledToWorkersCompSpouse, m =>
                    m.MapFrom(s => s.SpouseWorkersCompBenefits == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4CompanyNameSpouse, m => m.MapFrom(s => s.SpouseEmployerName))
                .ForMember(d => d.P4AddressSpouse, m => m.MapFrom(s => s.SpouseEmployerStreetAddress))
                .ForMember(d => d.P4AreThereOthersEmployedAtThisLocationSpouse, m =>
                    m.MapFrom(s => s.SpouseEmployerEmployeesAtThisLocation == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4NumberOfPeopleEmployedThisAddressSpouse, m =>
                    m.MapFrom(s => s.SpouseEmployerNumberOfEmployees)
                )
                .ForMember(d => d.P4DateOfRetirementSpouse, m => m.MapFrom(s => s.SpouseDateYouRetire))

                .ForMember(d => d.P4SelfEmploy20OrMore, m =>
                    m.MapFrom(s => s.EmployerHas20OrMore == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4GhpBasedOnSpouseEmp, m =>
                    m.MapFrom(s => s.UsedSpouseEmployerHealthPlan == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4WorkPhoneNumber, m => m.MapFrom(s => s.PhoneNumber))
                .ForMember(d => d.P4OccupationTitle, m => m.MapFrom(s => s.OccupationTitle))
                .ForMember(d => d.P4InsurancePlanDetails, m =>
                    m.MapFrom(s => s.CopyPlanDetails == true ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4YouPrescriptionRxPlanInformationChecked, m =>
                    m.MapFrom(s => s.YouPrescriptionRxPlanInformationChecked == true ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4YouDentalBenefits, m =>
                    m.MapFrom(s => s.YouDentalBenefits == YesNo.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4YouSuppmentalInsurance, m =>
                    m.MapFrom(s => s.YouSuppmentalInsurance == true ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4YouSuppmentalInsuranceCarrier, m => m.MapFrom(s => s.YouSuppmentalInsuranceCarrier))
                .ForMember(d => d.P4SpouseEmploy20OrMore, m =>
                    m.MapFrom(s => s.SpouseEmployerHas20OrMore == AnswerValue.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4SpouseHealthPlanManager, m =>
                    m.MapFrom(s => s.SpouseEmployerHealthPlanManager))
                .ForMember(d => d.P4SpouseWorkPhoneNumber, m => m.MapFrom(s => s.SpousePhoneNumber))
                .ForMember(d => d.P4SpouseOccupationTitle, m => m.MapFrom(s => s.SpouseOccupationTitle))
                .ForMember(d => d.P4SpouseInsurancePlanDetails, m =>
                    m.MapFrom(s => s.SpouseCopyPlanDetails == true ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4SpousePrescriptionRxPlanInformationChecked, m =>
                    m.MapFrom(s => s.SpousePrescriptionRxPlanInformationChecked == true ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4SpouseDentalBenefits, m =>
                    m.MapFrom(s => s.SpouseDentalBenefits == YesNo.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4SpouseSuppmentalInsurance, m =>
                    m.MapFrom(s => s.SpouseSuppmentalInsurance == true ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P4SpouseSuppmentalInsuranceCarrier, m => m.MapFrom(s => s.SpouseSuppmentalInsuranceCarrier))

                .ForMember(d => d.P5WantWebAcccess, m => m.MapFrom(s => s.WantWebAccess == YesNo.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.P5PatientsEmailAddress, m => m.MapFrom(s => s.Email))
                .ForMember(d => d.P5WritingAnAmandedClaim, m => m.MapFrom(s => s.WritingAnamandedClaim == YesNo.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.P5NoPosibleMedicareRightLetter, m =>
                    m.MapFrom(s => s.NoPosibleMedicareRightLetter == YesNo.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P5DateOfPosttoMedicareAdmin, m => m.MapFrom(s => s.DateOfPosttoMedicareAdmin))
                .ForMember(d => d.P5DateOfMedicareDeterminationLetter, m => m.MapFrom(s => s.DateOfMedicareDeterminationLetter))
                .ForMember(d => d.P5EligibleForMedicaid, m =>
                    m.MapFrom(s => s.EligibleForMedicaid == YesNo.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.P5DateOfMedicaidDeterminationLetter, m => m.MapFrom(s => s.DateOfMedicaidDeterminationLetter))
                .ForMember(d=>d.P5OtherInsurance,m=>
                    m.MapFrom(s=>YesNo.Yes))
                .ForMember(d => d.GenderId, m =>
                    m.MapFrom(s => s.Gender != null && !string.IsNullOrEmpty(s.Gender.Id) ? s.Gender.Id : null))
                .ForMember(d => d.GroupInsuranceId, m =>
                    m.MapFrom(s => s.GroupInsurance != null && s.GroupInsurance.ID >= 0
                        ? s.GroupInsurance.ID.ToString(CultureInfo.InvariantCulture)
                        : null))
                .ForMember(d => d.PlanId, m =>
                    m.MapFrom(s => s.Plan != null && s.Plan.ID != 0 ? s.Plan.ID : (long?)null));
            // Only YesNo.Yes survives in this direction. No and null both become a null
            // AnswerValue or a null bool. The check-box style members become true or null, never
            // false.
            Mapper.CreateMap<MedicareEligibilityViewModel, MedicareEligibility>()
                .ForMember(d => d.YourBlackLungBenefits, m =>
                    m.MapFrom(s => s.P1ReceivingBlBenefits == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null)
                )
                .ForMember(d => d.YourBlackLungBenefitsStartDate, m => m.MapFrom(s => s.P1DateBlackLungBenefitsBegan))

                .ForMember(d => d.P1SpouseReceiving, m => m.MapFrom(s =>
                    s.P1ServicesPaidByGovtProgram== YesNo.Yes ? AnswerValue.Yes :(AnswerValue?)null))
                .ForMember(d => d.P1AgreedToPay, m => m.MapFrom(s => s.P1HasTheDvaAgreedToPay == YesNo.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.WorkRelated, m =>
                    m.MapFrom(s => s.P1WasThisWorkRelated == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null)
                )
                .ForMember(d => d.WorkRelatedDate, m => m.MapFrom(s => s.P1DateOfInjuryIllness))
                .ForMember(d => d.JobRelatedIllnessUnion, m => m.MapFrom(s => s.P1PatientsWorkmansCompensationCarrier))
                .ForMember(d => d.JobRelatedIllnessPolicyNumber, m => m.MapFrom(s => s.P1PatientsPolicyOrIdNumber))
                .ForMember(d => d.JobRelatedIllnessOwner, m => m.MapFrom(s => s.P1PatientsEmployerAtTimeOfInjuryIllness))

                .ForMember(d => d.OtherIllnessRelated, m =>
                    m.MapFrom(s => s.P2WasThisNonWorkRelated == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null)
                )
                .ForMember(d => d.OtherIllnessDate, m => m.MapFrom(s => s.P2DateOfAccident))
                .ForMember(d => d.IllnessRelatedJobInsured, m =>
                    m.MapFrom(s => s.P2WasAnotherPartyResponsible == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null)
                )
                .ForMember(d => d.IllnessRelatedJobClaimNumber, m => m.MapFrom(s => s.P2ClaimNumber))

                .ForMember(d => d.ReasonLineE, m =>
                    m.MapFrom(s => s.P3ReasonE == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null)
                )
                .ForMember(d => d.ReasonLineA, m => m.MapFrom(s => s.P3ReasonA == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.ReasonLineD, m => m.MapFrom(s => s.P3ReasonD == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))

                .ForMember(d => d.CurrentlyEmployed, m =>
                    m.MapFrom(s => s.P4AreYouCurrentlyEmployed == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null)
                )
                .ForMember(d => d.WorkersCompBenefits, m =>
                    m.MapFrom(s => s.P4AreYouCurrentlyEntitledToWorkersComp == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null)
                )
                .ForMember(d => d.EmployerName, m => m.MapFrom(s => s.P4CompanyNameYou))
                .ForMember(d => d.EmployerStreetAddress, m => m.MapFrom(s => s.P4AddressYou))
                .ForMember(d => d.AlsoEmployedAtThisLocation, m =>
                    m.MapFrom(s => s.P4AreThereOthersEmployedAtThisLocationYou == YesNo.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.AlsoEmployedAtThisLocationHowMany, m =>
                    m.MapFrom(s => s.P4NumberOfPeopleEmployedThisAddressYou)
                )
                .ForMember(d => d.DateYouRetire, m => m.MapFrom(s => s.P4DateOfRetirementYou))

                .ForMember(d => d.SpouseCurrentlyEmployed, m =>
                    m.MapFrom(s => s.P4IsSpouseCurrentlyEmployed == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null)
                )
                .ForMember(d => d.SpouseWorkersCompBenefits, m =>
                    m.MapFrom(s => s.P4AreYouCurrentlyEntitledToWorkersCompSpouse == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null)
                )
                .ForMember(d => d.SpouseEmployerName, m => m.MapFrom(s => s.P4CompanyNameSpouse))
                .ForMember(d => d.SpouseEmployerStreetAddress, m => m.MapFrom(s => s.P4AddressSpouse))
                .ForMember(d => d.SpouseEmployerEmployeesAtThisLocation, m =>
                    m.MapFrom(s => s.P4AreThereOthersEmployedAtThisLocationSpouse == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null)
                )
                .ForMember(d => d.SpouseEmployerNumberOfEmployees, m =>
                    m.MapFrom(s => s.P4NumberOfPeopleEmployedThisAddressSpouse)
                )
                .ForMember(d => d.SpouseDateYouRetire, m => m.MapFrom(s => s.P4DateOfRetirementSpouse))

                .ForMember(d => d.EmployerHas20OrMore, m =>
                    m.MapFrom(s => s.P4SelfEmploy20OrMore == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null)
                )

                .ForMember(d => d.UsedSpouseEmployerHealthPlan, m =>
                    m.MapFrom(s => s.P4GhpBasedOnSpouseEmp == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null)
                )
                .ForMember(d => d.PhoneNumber, m => m.MapFrom(s => s.P4WorkPhoneNumber))
                .ForMember(d => d.OccupationTitle, m => m.MapFrom(s => s.P4OccupationTitle))
                .ForMember(d => d.CopyPlanDetails, m =>
                    m.MapFrom(s => s.P4InsurancePlanDetails == YesNo.Yes ? true : (bool?)null)
                )
                .ForMember(d => d.YouPrescriptionRxPlanInformationChecked, m =>
                    m.MapFrom(s => s.P4YouPrescriptionRxPlanInformationChecked == YesNo.Yes ? true : (bool?)null)
                )
                .ForMember(d => d.YouDentalBenefits, m =>
                    m.MapFrom(s => s.P4YouDentalBenefits == YesNo.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.YouSuppmentalInsurance, m =>
                    m.MapFrom(s => s.P4YouSuppmentalInsurance == YesNo.Yes ? true : (bool?)null)
                )
                .ForMember(d => d.YouSuppmentalInsuranceCarrier, m => m.MapFrom(s => s.P4YouSuppmentalInsuranceCarrier))
                .ForMember(d => d.SpouseEmployerHas20OrMore, m =>
                    m.MapFrom(s => s.P4SpouseEmploy20OrMore == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null)
                )
                .ForMember(d => d.SpouseEmployerHealthPlanManager, m =>
                    m.MapFrom(s => s.P4SpouseHealthPlanManager))
                .ForMember(d => d.SpousePhoneNumber, m => m.MapFrom(s => s.P4SpouseWorkPhoneNumber))
                .ForMember(d => d.SpouseOccupationTitle, m => m.MapFrom(s => s.P4SpouseOccupationTitle))
                .ForMember(d => d.SpouseCopyPlanDetails, m =>
                    m.MapFrom(s => s.P4SpouseInsurancePlanDetails == YesNo.Yes ? true : (bool?)null)
                )
                .ForMember(d => d.SpousePrescriptionRxPlanInformationChecked, m =>
                    m.MapFrom(s => s.P4SpousePrescriptionRxPlanInformationChecked == YesNo.Yes ? true : (bool?)null)
                )
                .ForMember(d => d.SpouseDentalBenefits, m =>
                    m.MapFrom(s => s.P4SpouseDentalBenefits == YesNo.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.SpouseSuppmentalInsurance, m =>
                    m.MapFrom(s => s.P4SpouseSuppmentalInsurance == YesNo.Yes ? true : (bool?)null)
                )
                .ForMember(d => d.SpouseSuppmentalInsuranceCarrier, m => m.MapFrom(s => s.P4SpouseSuppmentalInsuranceCarrier))

                .ForMember(d => d.WantWebAccess, m => m.MapFrom(s => s.P5WantWebAcccess == YesNo.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.Email, m => m.MapFrom(s => s.P5PatientsEmailAddress))
                .ForMember(d => d.WritingAnamandedClaim, m =>
                    m.MapFrom(s => s.P5WritingAnAmandedClaim == YesNo.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.NoPosibleMedicareRightLetter, m =>
                    m.MapFrom(s => s.P5NoPosibleMedicareRightLetter == YesNo.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.DateOfPosttoMedicareAdmin, m => m.MapFrom(s => s.P5DateOfPosttoMedicareAdmin))
                .ForMember(d => d.DateOfMedicareDeterminationLetter, m => m.MapFrom(s => s.P5DateOfMedicareDeterminationLetter))
                .ForMember(d => d.EligibleForMedicaid, m =>
                    m.MapFrom(s => s.P5EligibleForMedicaid == YesNo.Yes ? YesNo.Yes : (YesNo?)null)
                )
                .ForMember(d => d.DateOfMedicaidDeterminationLetter, m => m.MapFrom(s => s.P5DateOfMedicaidDeterminationLetter))
                .ForMember(d => d.Gender, m =>
                    m.MapFrom(s => !string.IsNullOrEmpty(s.GenderId) ? new Sex { Id = s.GenderId } : null))
                .AfterMap((s, d) =>
                {
                    // HealthPlanRemark starts from IsNoCoverageOfAnySort. Only true gives Yes;
                    // false and null both give No. Each later line can raise it to Yes but never
                    // lowers it back to No, so the result is a logical OR of the five answers. For
                    // example, IsNoCoverageOfAnySort false and P4JirSpouseInsurancePlan Yes still
                    // store Yes. Keep this step first: putting it after the others would overwrite
                    // a Yes they had set.
                    d.HealthPlanRemark = s.IsNoCoverageOfAnySort == true ? YesNo.Yes : YesNo.No;
                    // Only an explicit Yes changes the value. No or null leaves whatever the line
                    // above produced.
                    d.HealthPlanRemark = s.P4JirInsurancePlan == YesNo.Yes ? YesNo.Yes : d.HealthPlanRemark;
                    // Same OR step for the spouse insurance plan answer. The order among these
                    // four lines does not change the result.
                    d.HealthPlanRemark = s.P4JirSpouseInsurancePlan == YesNo.Yes ? YesNo.Yes : d.HealthPlanRemark;
                    // Same OR step for the patient's medical information coverage answer.
                    d.HealthPlanRemark = s.P4JirMedicalInformationCoverage == YesNo.Yes ? YesNo.Yes : d.HealthPlanRemark;
                    // Same OR step for the spouse's medical information coverage answer. It is the
                    // last of the five, so HealthPlanRemark is final after this line.
                    d.HealthPlanRemark = s.P4JirSpouseMedicalInformationCoverage == YesNo.Yes ? YesNo.Yes : d.HealthPlanRemark;
                });

            // Unlike the eligibility-screen map, this one writes explicit No for every yes/no that
            // is not Yes, and empty strings for missing text. A save from the edit screen
            // therefore overwrites earlier null answers with No.
            Mapper.CreateMap<MedicareEditViewModel, MedicareEligibility>()
                .ForMember(d => d.PlanId, memberOptions =>
                {
                    // PlanId, InsurerId and InsuranceCompanyId all take the same Insurer.ID, so a
                    // single selection on this screen sets all three keys. No selection clears all
                    // three to null.
                    memberOptions.MapFrom(x => x.Insurer != null ? x.Insurer.ID : (long?)null);
                })
                .ForMember(d => d.InsurerId, memberOptions =>
                    memberOptions.MapFrom(x => x.Insurer != null ? x.Insurer.ID : (long?)null))
                .ForMember(d => d.InsuranceCompanyId, m =>
                    m.MapFrom(s => s.Insurer != null ? s.Insurer.ID : (long?)null))
                .ForMember(d =>d.PolicyOrIdNumber,
                m => m.MapFrom(s =>string.IsNullOrEmpty(s.PolicyOrIdNumber) == true ? string.Empty : s.PolicyOrIdNumber ))
                .ForMember(d=>d.YourBlackLungBenefits,
                m=>m.MapFrom(s=>s.P1ReceivingBlBenefits==YesNo.Yes ? AnswerValue.Yes: AnswerValue.No))
                .ForMember(d=>d.GroupPlan,
                m=>m.MapFrom(x=>x.GroupPlan ?? string.Empty ))

                .ForMember(d=>d.P1SpouseReceiving,
                m=>m.MapFrom(s=>s.P1ServicesPaidByGovtProgram==YesNo.Yes ? AnswerValue.Yes:AnswerValue.No))
                .ForMember(d=>d.WorkRelated,
                m=>m.MapFrom(s=>s.P1WasThisWorkRelated==YesNo.Yes? AnswerValue.Yes:AnswerValue.No))
                .ForMember(d=>d.JobRelatedIllnessUnion,
                m=>m.MapFrom(s=> string.IsNullOrEmpty(s.P1PatientsWorkmansCompensationCarrier) == true ? String.Empty: s.P1PatientsWorkmansCompensationCarrier))
                .ForMember(d=>d.JobRelatedIllnessPolicyNumber,
                m=>m.MapFrom(s=>string.IsNullOrEmpty(s.P1PatientsPolicyOrIdNumber) == true ? string.Empty : s.P1PatientsPolicyOrIdNumber))
                .ForMember(d => d.OtherIllnessRelated,
                m => m.MapFrom(s => s.P2WasThisNonWorkRelated == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                .ForMember(d => d.IllnessRelatedJobInsured,
                m => m.MapFrom(s => s.P2WasAnotherPartyResponsible == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                .ForMember(d=>d.ReasonLineA,
                        m=>m.MapFrom(s=>s.P3ReasonA == YesNo.Yes ? AnswerValue.Yes:AnswerValue.No))
                .ForMember(d=>d.ReasonLineD,
                        m=>m.MapFrom(s=>s.P3ReasonD == YesNo.Yes ? AnswerValue.Yes:AnswerValue.No))
                .ForMember(d=>d.ReasonLineE,
                        m=>m.MapFrom(s=>s.P3ReasonE == YesNo.Yes ? AnswerValue.Yes:AnswerValue.No))
                .ForMember(d=>d.CurrentlyEmployed,
                        m=>m.MapFrom(s=>s.P4AreYouCurrentlyEmployed == YesNo.Yes ? AnswerValue.Yes: AnswerValue.No))
                .ForMember(d=>d.WorkersCompBenefits,
                        m=>m.MapFrom(s=>s.P4AreYouCurrentlyEntitledToWorkersComp == YesNo.Yes ? AnswerValue.Yes:AnswerValue.No))
                .ForMember(d=>d.AlsoEmployedAtThisLocation,
                        m=>m.MapFrom(s=>s.P4AreThereOthersEmployedAtThisLocationYou == YesNo.Yes ? YesNo.Yes: YesNo.No))
                .ForMember(d=>d.SpouseCurrentlyEmployed,
                        m=>m.MapFrom(s=>s.P4IsSpouseCurrentlyEmployed == YesNo.Yes ? AnswerValue.Yes: AnswerValue.No))
                .ForMember(d=>d.SpouseWorkersCompBenefits,
                        m=>m.MapFrom(s=>s.P4AreYouCurrentlyEntitledToWorkersCompSpouse == YesNo.Yes ? AnswerValue.Yes:AnswerValue.No))
                .ForMember(d=>d.SpouseEmployerEmployeesAtThisLocation,
                        m=>m.MapFrom(s=>s.P4AreThereOthersEmployedAtThisLocationSpouse == YesNo.Yes ? AnswerValue.Yes:AnswerValue.No))
                .ForMember(d=>d.P4ReceiveSameBenefitsRetiree,
                        m=>m.MapFrom(s=>s.P4ReceiveSameBenefitsYou == YesNo.Yes ? AnswerValue.Yes:AnswerValue.No))
                .ForMember(d=>d.P4ReceiveSameBenefitsRetiree,
                        m=>m.MapFrom(s=>s.P4ReceiveSameBenefitsYou == YesNo.Yes || s.P4ReceiveSameBenefitsSpouse == YesNo.Yes ? AnswerValue.Yes:AnswerValue.No))
                .ForMember(d=>d.Notify,
                        m=>m.MapFrom(s=>s.NotifyIfFormats))
                .ForMember(d=>d.UsedSpouseEmployerHealthPlan,
                        m=>m.MapFrom(s=>s.P4GhpBasedOnSpouseEmp == YesNo.Yes? AnswerValue.Yes:AnswerValue.No))
                .ForMember(d=>d.YouDentalBenefits,
                        m=>m.MapFrom(s=>s.P4YouDentalBenefits == YesNo.Yes? YesNo.Yes: YesNo.No))
                .ForMember(d=>d.SpouseDentalBenefits,
                        m=>m.MapFrom(s=>s.P4SpouseDentalBenefits == YesNo.Yes? YesNo.Yes: YesNo.No))
                .ForMember(d=>d.EmployerHas20OrMore,
                        m=>m.MapFrom(s=>s.P4SelfEmploy20OrMore == YesNo.Yes ? AnswerValue.Yes:AnswerValue.No))
                .ForMember(d=>d.SpouseEmployerHas20OrMore,
                        m=>m.MapFrom(s=>s.P4SpouseEmploy20OrMore == YesNo.Yes? AnswerValue.Yes:AnswerValue.No))
                .ForMember(d=>d.WantWebAccess,
                        m=>m.MapFrom(s=>s.P5WantWebAcccess == YesNo.Yes ? YesNo.Yes:YesNo.No))
                .ForMember(d=>d.WritingAnamandedClaim,
                        m=>m.MapFrom(s=>s.P5WritingAnAmandedClaim == YesNo.Yes?YesNo.Yes:YesNo.No))
                .ForMember(d=>d.EligibleForMedicaid,
                        m=>m.MapFrom(s=>s.P5EligibleForMedicaid == YesNo.Yes? YesNo.Yes:YesNo.No))
                .ForMember(d=>d.HealthPlanRemark,
                        m=>m.MapFrom(s=>s.P0HealthPlan == YesNo.Yes? YesNo.Yes:YesNo.No))
                .ForMember(d=>d.Notify,
                        m=>m.MapFrom(s=>s.NotifyOfChange == YesNo.Yes? true:(bool?)null))
                .ForMember(d=>d.YouPrescriptionRxPlanInformationChecked,
                        m=>m.MapFrom(s=>s.P4YouPrescriptionRxPlanInformationChecked == YesNo.Yes? true:(bool?)null))
                .ForMember(d=>d.SpousePrescriptionRxPlanInformationChecked,
                        m=>m.MapFrom(s=>s.P4SpousePrescriptionRxPlanInformationChecked == YesNo.Yes ? true: (bool?)null))
                .ForMember(d=>d.YouSuppmentalInsurance,
                        m=>m.MapFrom(s=>s.P4YouSuppmentalInsurance == YesNo.Yes ? true:(bool?)null))
                .ForMember(d=>d.SpouseSuppmentalInsurance,
                        m=>m.MapFrom(s=>s.P4SpouseSuppmentalInsurance ==YesNo.Yes? true:(bool?)null))
                .ForMember(d=>d.CopyPlanDetails,
                        m=>m.MapFrom(s=>s.P4InsurancePlanDetails == YesNo.Yes? true:(bool?)null))
                .ForMember(d=>d.SpouseCopyPlanDetails,
                        m=>m.MapFrom(s=>s.P4SpouseInsurancePlanDetails ==YesNo.Yes?true :(bool?)null));


            // Both railroad screen flags come from the single stored
            // IsLifeTimeEmployeeIdEmptyOrUnknown. When it is true, the employee-id flag is shown
            // as false and the lifetime flag as true. When it is false, the employee-id flag stays
            // null, so neither choice appears selected. This keeps the two flags from both reading
            // true.
            Mapper.CreateMap<RailroadEligibility, RailroadEligibilityViewModel>()
                .ForMember(d => d.IsYourRRBEmployeeId, m => m.MapFrom(s => s.IsLifeTimeEmployeeIdEmptyOrUnknown ? false : (bool?)null))
                .ForMember(d => d.IsYourRRBLifetimeEmployeeId, m => m.MapFrom(s => s.IsLifeTimeEmployeeIdEmptyOrUnknown))
                .ForMember(d => d.IsYourSpouseRRBEmployeeId, m => m.MapFrom(s => s.IsSpouseLifeTimeEmployeeIdEmptyOrUnknown ? false : (bool?)null))
                .ForMember(d => d.IsYourSpouseRRBLifetimeEmployeeId, m => m.MapFrom(s => s.IsSpouseLifeTimeEmployeeIdEmptyOrUnknown))
                .ForMember(d => d.Gender, m => m.MapFrom(s => s.Gender ?? new Sex()));

            // Yes/no answers in this direction become AnswerValue.Yes or YesNo.Yes only for an
            // explicit Yes. Anything else is stored as null, not No. An unanswered question and a
            // No answer therefore round-trip the same way through the eligibility screen.
            Mapper.CreateMap<RailroadEligibilityViewModel, RailroadEligibility>()
                .ForMember(d => d.YourBlackLungBenefits, m => m.MapFrom(s => s.P1ReceivingBlBenefits == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.YourBlackLungBenefitsStartDate, m => m.MapFrom(s => s.P1DateBlackLungBenefitsBegan))
                .ForMember(d => d.P1SpouseReceiving, m => m.MapFrom(s => s.P1ServicesPaidByGovtProgram == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.P1AgreedToPay, m => m.MapFrom(s => s.P1HasTheDvaAgreedToPay == YesNo.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.WorkRelated, m => m.MapFrom(s => s.P1WasThisWorkRelated == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.WorkRelatedDate, m => m.MapFrom(s => s.P1DateOfInjuryIllness))
                .ForMember(d => d.JobRelatedIllnessUnion, m => m.MapFrom(s => s.P1PatientsWorkmansCompensationCarrier))
                .ForMember(d => d.JobRelatedIllnessPolicyNumber, m => m.MapFrom(s => s.P1PatientsPolicyOrIdNumber))
                .ForMember(d => d.JobRelatedIllnessOwner, m => m.MapFrom(s => s.P1PatientsEmployerAtTimeOfInjuryIllness))
                .ForMember(d => d.OtherIllnessRelated, m => m.MapFrom(s => s.P2WasThisNonWorkRelated == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.OtherIllnessDate, m => m.MapFrom(s => s.P2DateOfAccident))
                .ForMember(d => d.IllnessRelatedJobInsured, m => m.MapFrom(s => s.P2WasAnotherPartyResponsible == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.IllnessRelatedJobClaimNumber, m => m.MapFrom(s => s.P2ClaimNumber))
                .ForMember(d => d.ReasonLineE, m => m.MapFrom(s => s.P3ReasonE == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.ReasonLineA, m => m.MapFrom(s => s.P3ReasonA == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.ReasonLineD, m => m.MapFrom(s => s.P3ReasonD == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.CurrentlyEmployed, m => m.MapFrom(s => s.P4AreYouCurrentlyEmployed == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.WorkersCompBenefits, m => m.MapFrom(s => s.P4AreYouCurrentlyEntitledToWorkersComp == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.EmployerName, m => m.MapFrom(s => s.P4CompanyNameYou))
                .ForMember(d => d.EmployerStreetAddress, m => m.MapFrom(s => s.P4AddressYou))
                .ForMember(d => d.AlsoEmployedAtThisLocation, m => m.MapFrom(s => s.P4AreThereOthersEmployedAtThisLocationYou == YesNo.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.AlsoEmployedAtThisLocationHowMany, m => m.MapFrom(s => s.P4NumberOfPeopleEmployedThisAddressYou))
                .ForMember(d => d.DateYouRetire, m => m.MapFrom(s => s.P4DateOfRetirementYou))
                .ForMember(d => d.SpouseCurrentlyEmployed, m => m.MapFrom(s => s.P4IsSpouseCurrentlyEmployed == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.SpouseWorkersCompBenefits, m => m.MapFrom(s => s.P4AreYouCurrentlyEntitledToWorkersCompSpouse == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.SpouseEmployerName, m => m.MapFrom(s => s.P4CompanyNameSpouse))
                .ForMember(d => d.SpouseEmployerStreetAddress, m => m.MapFrom(s => s.P4AddressSpouse))
                .ForMember(d => d.SpouseEmployerEmployeesAtThisLocation, m => m.MapFrom(s => s.P4AreThereOthersEmployedAtThisLocationSpouse == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.SpouseEmployerNumberOfEmployees, m => m.MapFrom(s => s.P4NumberOfPeopleEmployedThisAddressSpouse))
                .ForMember(d => d.SpouseDateYouRetire, m => m.MapFrom(s => s.P4DateOfRetirementSpouse))
                .ForMember(d => d.EmployerHas20OrMore, m => m.MapFrom(s => s.P4SelfEmploy20OrMore == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.UsedSpouseEmployerHealthPlan, m => m.MapFrom(s => s.P4GhpBasedOnSpouseEmp == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.PhoneNumber, m => m.MapFrom(s => s.P4WorkPhoneNumber))
                .ForMember(d => d.OccupationTitle, m => m.MapFrom(s => s.P4OccupationTitle))
                .ForMember(d => d.CopyPlanDetails, m => m.MapFrom(s => s.P4InsurancePlanDetails == YesNo.Yes ? true : (bool?)null))
                .ForMember(d => d.YouPrescriptionRxPlanInformationChecked, m => m.MapFrom(s => s.P4YouPrescriptionRxPlanInformationChecked == YesNo.Yes ? true : (bool?)null))
                .ForMember(d => d.YouDentalBenefits, m => m.MapFrom(s => s.P4YouDentalBenefits == YesNo.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.YouSuppmentalInsurance, m => m.MapFrom(s => s.P4YouSuppmentalInsurance == YesNo.Yes ? true : (bool?)null))
                .ForMember(d => d.YouSuppmentalInsuranceCarrier, m => m.MapFrom(s => s.P4YouSuppmentalInsuranceCarrier))
                .ForMember(d => d.SpouseEmployerHas20OrMore, m => m.MapFrom(s => s.P4SpouseEmploy20OrMore == YesNo.Yes ? AnswerValue.Yes : (AnswerValue?)null))
                .ForMember(d => d.SpouseEmployerHealthPlanManager, m => m.MapFrom(s => s.P4SpouseHealthPlanManager))
                .ForMember(d => d.SpousePhoneNumber, m => m.MapFrom(s => s.P4SpouseWorkPhoneNumber))
                .ForMember(d => d.SpouseOccupationTitle, m => m.MapFrom(s => s.P4SpouseOccupationTitle))
                .ForMember(d => d.SpouseCopyPlanDetails, m => m.MapFrom(s => s.P4SpouseInsurancePlanDetails == YesNo.Yes ? true : (bool?)null))
                .ForMember(d => d.SpousePrescriptionRxPlanInformationChecked, m => m.MapFrom(s => s.P4SpousePrescriptionRxPlanInformationChecked == YesNo.Yes ? true : (bool?)null))
                .ForMember(d => d.SpouseDentalBenefits, m => m.MapFrom(s => s.P4SpouseDentalBenefits == YesNo.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.SpouseSuppmentalInsurance, m => m.MapFrom(s => s.P4SpouseSuppmentalInsurance == YesNo.Yes ? true : (bool?)null))
                .ForMember(d => d.SpouseSuppmentalInsuranceCarrier, m => m.MapFrom(s => s.P4SpouseSuppmentalInsuranceCarrier))
                .ForMember(d => d.WantWebAccess, m => m.MapFrom(s => s.P5WantWebAcccess == YesNo.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.Email, m => m.MapFrom(s => s.P5PatientsEmailAddress))
                .ForMember(d => d.WritingAnamandedClaim, m => m.MapFrom(s => s.P5WritingAnAmandedClaim == YesNo.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.NoPosibleMedicareRightLetter, m => m.MapFrom(s => s.P5NoPosibleMedicareRightLetter == YesNo.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.DateOfPosttoMedicareAdmin, m => m.MapFrom(s => s.P5DateOfPosttoMedicareAdmin))
                .ForMember(d => d.DateOfMedicareDeterminationLetter, m => m.MapFrom(s => s.P5DateOfMedicareDeterminationLetter))
                .ForMember(d => d.EligibleForMedicaid, m => m.MapFrom(s => s.P5EligibleForMedicaid == YesNo.Yes ? YesNo.Yes : (YesNo?)null))
                .ForMember(d => d.DateOfMedicaidDeterminationLetter, m => m.MapFrom(s => s.P5DateOfMedicaidDeterminationLetter))
                .ForMember(d => d.Gender, m => m.MapFrom(s =>
                    {
                        // The Sex instance is passed through unchanged rather than copied. A blank
                        // or whitespace Id stores no gender at all.
                        if (string.IsNullOrWhiteSpace(s.Gender.Id)) return null;
                        // A null, empty or whitespace-only Id stores no gender. Any Id with a
                        // visible character returns the view model's own Sex object, so after the
                        // map the stored record and the view model hold one shared instance, and a
                        // later change to that object through either side is seen by both. In the
                        // opposite direction, the record-to-screen map puts in new Sex() when the
                        // record has none, so the screen side always has an object to read.
                        return s.Gender;
                    }))
                .ForMember(d => d.IsLifeTimeEmployeeIdEmptyOrUnknown, m => m.MapFrom(s => s.IsYourRRBLifetimeEmployeeId))
                .ForMember(d => d.IsSpouseLifeTimeEmployeeIdEmptyOrUnknown, m => m.MapFrom(s => s.IsYourSpouseRRBLifetimeEmployeeId))
                .AfterMap((s, d) =>
                {
                    // Nullable<bool>.ToString() returns an empty string when there is no value, so
                    // this test is true only when the lifetime-id flag came through as null. In
                    // that case the plain employee-id answer fills it in. A false from the
                    // lifetime answer is kept and is not replaced.
                    if (string.IsNullOrWhiteSpace(d.IsLifeTimeEmployeeIdEmptyOrUnknown.ToString()))
                    {
                        // This runs after all the ForMember rules, so it sees the value that
                        // IsYourRRBLifetimeEmployeeId already produced. The fallback only fills a
                        // gap and never overrides that value.
                        d.IsLifeTimeEmployeeIdEmptyOrUnknown = s.IsYourRRBEmployeeId;
                    }
                    // This is the same null-only fallback for the spouse, using the spouse's plain
                    // employee-id answer.
                    if (string.IsNullOrWhiteSpace(d.IsSpouseLifeTimeEmployeeIdEmptyOrUnknown.ToString()))
                    {
                        // The spouse lifetime member takes its value from
                        // IsYourSpouseRRBLifetimeEmployeeId in the ForMember rule above, and that
                        // is what lets the spouse pair round-trip through the eligibility screen.
                        // A stored true shows the plain spouse flag as false and the lifetime flag
                        // as true, and saving sends true back. A stored false shows the plain flag
                        // as null and the lifetime flag as false, and saving sends false back. No
                        // ForMember rule in this map reads the plain spouse flag.
                        d.IsSpouseLifeTimeEmployeeIdEmptyOrUnknown = s.IsYourSpouseRRBEmployeeId;
                    }
                });
            // The edit screen stores definite answers. Every yes/no maps to Yes or No, never null,
            // and text fields fall back to an empty string. This differs from the
            // eligibility-screen map above, where anything but Yes becomes null.
            Mapper.CreateMap<RailRoadEditViewModel, RailroadEligibility>()
                .ForMember(d => d.PolicyOrIdNumber, m => m.MapFrom(s => s.PolicyOrIdNumber ?? string.Empty))
                .ForMember(d => d.PlanId, memberOptions => memberOptions.MapFrom(x => x.Insurer != null ? x.Insurer.ID : (long?)null))
                .ForMember(d => d.InsurerId, memberOptions => memberOptions.MapFrom(x => x.Insurer != null ? x.Insurer.ID : (long?)null))
                .ForMember(d => d.GroupPlan, m => m.MapFrom(s => s.GroupPlan ?? string.Empty))
                .ForMember(d => d.IsLifeTimeEmployeeIdEmptyOrUnknown, m => m.MapFrom(s => s.IsYourRRBEmployeeId))
                .ForMember(d => d.IsSpouseLifeTimeEmployeeIdEmptyOrUnknown,
                    m => m.MapFrom(s => s.IsYourSpouseRRBEmployeeId))
                .ForMember(d => d.YourBlackLungBenefits, m => m.MapFrom(s => s.P1ReceivingBlBenefits == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.P1SpouseReceiving, m => m.MapFrom(s => s.P1ServicesPaidByGovtProgram == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.WorkRelated, m => m.MapFrom(s => s.P1WasThisWorkRelated == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.JobRelatedIllnessUnion, m => m.MapFrom(s => s.P1PatientsWorkmansCompensationCarrier ?? string.Empty))
                    .ForMember(d => d.JobRelatedIllnessPolicyNumber, m => m.MapFrom(s => s.P1PatientsPolicyOrIdNumber ?? string.Empty))
                    .ForMember(d => d.OtherIllnessRelated, m => m.MapFrom(s => s.P2WasThisNonWorkRelated == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.IllnessRelatedJobInsured, m => m.MapFrom(s => s.P2WasAnotherPartyResponsible == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.ReasonLineA, m => m.MapFrom(s => s.P3ReasonA == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.ReasonLineD, m => m.MapFrom(s => s.P3ReasonD == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.ReasonLineE, m => m.MapFrom(s => s.P3ReasonE == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.CurrentlyEmployed, m => m.MapFrom(s => s.P4AreYouCurrentlyEmployed == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.WorkersCompBenefits, m => m.MapFrom(s => s.P4AreYouCurrentlyEntitledToWorkersComp == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.AlsoEmployedAtThisLocation, m => m.MapFrom(s => s.P4AreThereOthersEmployedAtThisLocationYou == YesNo.Yes ? YesNo.Yes : YesNo.No))
                    .ForMember(d => d.SpouseCurrentlyEmployed, m => m.MapFrom(s => s.P4IsSpouseCurrentlyEmployed == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.SpouseWorkersCompBenefits, m => m.MapFrom(s => s.P4AreYouCurrentlyEntitledToWorkersCompSpouse == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.SpouseEmployerEmployeesAtThisLocation, m => m.MapFrom(s => s.P4AreThereOthersEmployedAtThisLocationSpouse == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.P4ReceiveSameBenefitsRetiree, m => m.MapFrom(s => s.P4ReceiveSameBenefitsYou == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.P4ReceiveSameBenefitsRetiree, m => m.MapFrom(s => s.P4ReceiveSameBenefitsYou == YesNo.Yes || s.P4ReceiveSameBenefitsSpouse == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.Notify, m => m.MapFrom(s => s.NotifyIfFormats))
                    .ForMember(d => d.UsedSpouseEmployerHealthPlan, m => m.MapFrom(s => s.P4GhpBasedOnSpouseEmp == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.YouDentalBenefits, m => m.MapFrom(s => s.P4YouDentalBenefits == YesNo.Yes ? YesNo.Yes : YesNo.No))
                    .ForMember(d => d.SpouseDentalBenefits, m => m.MapFrom(s => s.P4SpouseDentalBenefits == YesNo.Yes ? YesNo.Yes : YesNo.No))
                    .ForMember(d => d.EmployerHas20OrMore, m => m.MapFrom(s => s.P4SelfEmploy20OrMore == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.SpouseEmployerHas20OrMore, m => m.MapFrom(s => s.P4SpouseEmploy20OrMore == YesNo.Yes ? AnswerValue.Yes : AnswerValue.No))
                    .ForMember(d => d.WantWebAccess, m => m.MapFrom(s => s.P5WantWebAcccess == YesNo.Yes ? YesNo.Yes : YesNo.No))
                    .ForMember(d => d.WritingAnamandedClaim, m => m.MapFrom(s => s.P5WritingAnAmandedClaim == YesNo.Yes ? YesNo.Yes : YesNo.No))
                    .ForMember(d => d.EligibleForMedicaid, m => m.MapFrom(s => s.P5EligibleForMedicaid == YesNo.Yes ? YesNo.Yes : YesNo.No))
                    .ForMember(d => d.HealthPlanRemark, m => m.MapFrom(s => s.P0HealthPlan == YesNo.Yes ? YesNo.Yes : YesNo.No))
                    .ForMember(d => d.Notify, m => m.MapFrom(s => s.NotifyOfChange == YesNo.Yes ? true : (bool?)null))
                    .ForMember(d => d.YouPrescriptionRxPlanInformationChecked, m => m.MapFrom(s => s.P4YouPrescriptionRxPlanInformationChecked == YesNo.Yes ? true : (bool?)null))
                    .ForMember(d => d.SpousePrescriptionRxPlanInformationChecked, m => m.MapFrom(s => s.P4SpousePrescriptionRxPlanInformationChecked == YesNo.Yes ? true : (bool?)null))
                    .ForMember(d => d.YouSuppmentalInsurance, m => m.MapFrom(s => s.P4YouSuppmentalInsurance == YesNo.Yes ? true : (bool?)null))
                    .ForMember(d => d.SpouseSuppmentalInsurance, m => m.MapFrom(s => s.P4SpouseSuppmentalInsurance == YesNo.Yes ? true : (bool?)null))
                    .ForMember(d => d.CopyPlanDetails, m => m.MapFrom(s => s.P4InsurancePlanDetails == YesNo.Yes ? true : (bool?)null))
                    .ForMember(d => d.SpouseCopyPlanDetails, m => m.MapFrom(s => s.P4SpouseInsurancePlanDetails == YesNo.Yes ? true : (bool?)null))
                .AfterMap((s, d) =>
                {
                    // The edit screen has already mapped IsYourRRBEmployeeId into this member
                    // above. This check only matters when that mapping left it null, and it then
                    // assigns the same source again.
                    if (string.IsNullOrWhiteSpace(d.IsLifeTimeEmployeeIdEmptyOrUnknown.ToString()))
                    {
                        // Unlike the eligibility map, the edit map takes the stored lifetime
                        // member from the plain IsYourRRBEmployeeId answer, not from
                        // IsYourRRBLifetimeEmployeeId. The two screens therefore feed one stored
                        // field from different view-model flags. On the edit screen a true plain
                        // flag stores true, while on the eligibility screen the lifetime flag
                        // decides. If the meaning of either flag changes, check both maps together
                        // so that they keep agreeing on what the stored value says.
                        d.IsLifeTimeEmployeeIdEmptyOrUnknown = s.IsYourRRBEmployeeId;
                    }
                    // This is the spouse counterpart of the fallback above, with the same
                    // null-only condition.
                    if (string.IsNullOrWhiteSpace(d.IsSpouseLifeTimeEmployeeIdEmptyOrUnknown.ToString()))
                    {
                        // The spouse member follows the same edit-screen rule. Here the ForMember
                        // rule and this fallback both read IsYourSpouseRRBEmployeeId, so the two
                        // paths in this map draw on one source. For example, a true spouse plain
                        // flag on the edit screen stores true whatever
                        // IsYourSpouseRRBLifetimeEmployeeId holds, because the explicit rule for
                        // this member in this map ignores the lifetime flag.
                        d.IsSpouseLifeTimeEmployeeIdEmptyOrUnknown = s.IsYourSpouseRRBEmployeeId;
                    }
                });

            // Only the short-survey fields are named here. Every other member is matched by
            // AutoMapper's same-name convention.
            Mapper.CreateMap<MspSurvey, MspShortSurveyViewModel>()
                .ForMember(d => d.CompletedBy, m => m.MapFrom(s => s.ShortSurveyComppletedBy))
                .ForMember(d => d.MedicareSecondaryReasonId, m => m.MapFrom(
                    s => s.MedicareSecondaryReason == null ? null : s.MedicareSecondaryReason.Id));
            // The reverse short-survey map renames only CompletedBy. It does not rebuild
            // MedicareSecondaryReason from the id.
            Mapper.CreateMap<MspShortSurveyViewModel, MspSurvey>()
                .ForMember(d => d.ShortSurveyComppletedBy, m => m.MapFrom(s => s.CompletedBy));
            // CompletedBy receives the whole WhoCompletedTheForm object. CompletedById carries
            // only its Id, or null when no one is set.
            Mapper.CreateMap<MspSurvey, MspSurveyViewModel>()
                .ForMember(d => d.CompletedBy, m => m.MapFrom(s => s.WhoCompletedTheForm))
                .ForMember(d => d.MedicareSecondaryReasonId, m => m.MapFrom(
                    s => s.MedicareSecondaryReason != null ? s.MedicareSecondaryReason.Id : null))
                .ForMember(d => d.PatientId, m => m.MapFrom(s => s.Patient != null ? s.Patient.ID : null))
                .ForMember(d => d.CompletedById, m => m.MapFrom(
                    s => s.WhoCompletedTheForm != null ? s.WhoCompletedTheForm.Id : null));

            // ReverseMap registers both directions with the same-name convention only, so any
            // member whose name differs between the two types is left unmapped.
            Mapper.CreateMap<Insurer, ViewModels.InsuranceCompany>()
                .ReverseMap();
            // Through the using alias at the top, InsurancePlan here is the ViewModels class. This
            // line therefore pairs the PlanInfo record with its screen form in both directions,
            // using AutoMapper's name and flattening convention only. A member found on only one
            // side is not set by this map and keeps whatever the destination already held.
            Mapper.CreateMap<PlanInfo, InsurancePlan>()
                .ReverseMap();
            // Because of the aliases, the InsuranceCompany on the left is the Models class and the
            // one on the right is the ViewModels class. With the Insurer line above, two different
            // source types map to the same ViewModels.InsuranceCompany, and ReverseMap gives it
            // two separate destinations, Insurer and Models.InsuranceCompany. The caller chooses
            // one by the destination type it requests, so neither reverse map replaces the other.
            Mapper.CreateMap<InsuranceCompany, ViewModels.InsuranceCompany>()
                .ReverseMap();

            // Person to PersonViewModel and back use name matching only, with no custom rules.
            Mapper.CreateMap<Person, PersonViewModel>()
                .ReverseMap();

            // ReverseMap here also creates a MspQuestionaireViewModel to MspSurvey map. The
            // explicit CreateMap that follows is then registered for the same pair of types, and
            // AutoMapper uses the configuration registered last.
            Mapper.CreateMap<MspSurvey, MspQuestionaireViewModel>()
                .ForMember(d => d.Id, m => m.MapFrom(s => s.ID))
                .ForMember(d => d.MedicareSecondaryReasonId, m => m.MapFrom(
                    s => s.MedicareSecondaryReason != null ? s.MedicareSecondaryReason.Id : null))
                .ForMember(d => d.PatientId, m => m.MapFrom(s => s.Patient != null ? s.Patient.ID : null))
                .ForMember(d => d.CompletedById, m => m.MapFrom(
                    s => s.WhoCompletedTheForm != null ? s.WhoCompletedTheForm.Id : null))
                .ReverseMap();

            // Most P4 and P2 values are written only when their gating answer is true and become
            // null otherwise. Clearing a gate answer therefore also clears the dependent dates,
            // carriers and claim numbers on save.
            Mapper.CreateMap<MspQuestionaireViewModel, MspSurvey>()
                .ForMember(d => d.WhoCompletedTheFormId, m => m.MapFrom(s => s.CompletedBy == null ? null : s.CompletedBy.Id))
                .ForMember(d => d.P1HasNotifiedDvaClaimsOffice, m => m.MapFrom(s => s.P1ReceivingBlBenefits))
                .ForMember(d => d.P1DvaBenefitsRepStartDate, m => m.MapFrom(s => s.P1DateBlackLungBenefitsBegan))
                .ForMember(d => d.P1IsDvaAgreedToPayAllOwed, m => m.MapFrom(s => s.P1ServicesPaidByGovtProgram))
                .ForMember(d => d.P1IsSpecialTreatmentFederalGovt, m => m.MapFrom(s => s.P1HasTheDvaAgreedToPay))
                .ForMember(d => d.P1IsInsuredEmployedDisabledForThisAccident, m => m.MapFrom(s => s.P1WasThisWorkRelated))
                .ForMember(d => d.P1DateOfInjuryIllness, m =>
                    m.MapFrom(s => s.P1WasThisWorkRelated == true ? s.P1DateOfInjuryIllness : null))
                .ForMember(d => d.P1TplCompensationCarrierJobInjury,
                    m => m.MapFrom(s => s.P1WasThisWorkRelated == true && s.SelectedWorkmansComp != null
                        ? s.SelectedWorkmansComp.ID
                        : (long?)null))

                .ForMember(d => d.P1TreatmentNumber, m => m.MapFrom(
                    s => s.P1PatientsPolicyOrIdNumber))


                .ForMember(d => d.P1TplEmployerWhenInjured, m =>
                    m.MapFrom(s => s.P1WasThisWorkRelated == true && s.SelectedPatientsEmployerP1 != null
                        ? s.SelectedPatientsEmployerP1.ID.ToString(CultureInfo.InvariantCulture)
                        : null))
                .ForMember(d => d.P2IsResultOfAccident, m => m.MapFrom(s => s.P2WasThisNonWorkRelated))
                .ForMember(d => d.P2DateOfAccident, m =>
                    m.MapFrom(s => s.P2WasThisNonWorkRelated == true ? s.P2DateOfAccident : null))

                .ForMember(d => d.P2TplInsurerNonEmployment, m =>
                    m.MapFrom(s => s.SelectedTpl == null ? (long?)null : s.SelectedTpl.ID))
                .ForMember(d => d.P2TplClaimNumberNonEmployment, m =>
                    m.MapFrom(s => s.P2TplClaimNumber))
                .ForMember(d => d.P2IsAnotherPartyResponsible, m => m.MapFrom(s => s.P2WasAnotherPartyResponsible))
                .ForMember(d => d.P2ResponsiblePartyInsurer, m =>
                    m.MapFrom(s => s.P2WasAnotherPartyResponsible == true && s.SelectedResponsiblePartyInsurer != null
                        ? s.SelectedResponsiblePartyInsurer.ID
                        : (long?)null))
                .ForMember(d => d.P2ResponsiblePartyClaimNumber, m =>
                    m.MapFrom(s => s.P2WasAnotherPartyResponsible == true ? s.P2ResponsiblePartyClaimNumber : null))
                .ForMember(d => d.ReasonMedicareSecondary, m => m.MapFrom(s => (s.IsReasonEsrd == true ? "E":
                                    (s.IsReasonAge == true ? "A" : (s.IsReasonDisability == true ? "D" : null)))))
                .ForMember(d => d.P4CompanyNameYou,
                    m => m.MapFrom(s => s.P4AreYouCurrentlyEmployed == true && s.SelectedPatientsEmployerP4 != null
                        ? s.SelectedPatientsEmployerP4.ID.ToString(CultureInfo.InvariantCulture)
                        : null))
                .ForMember(d => d.P4DateOfRetirementYou,
                    m => m.MapFrom(s => s.P4AreYouCurrentlyEmployed == true ? null : s.P4DateOfRetirement))

                .ForMember(d => d.P4AreThereOthersEmployedAtThisLocationYou, m =>
                    m.MapFrom(s => s.P4IsSpouseCurrentlyEmployed == true ? true : (bool?)null))
                .ForMember(d => d.P4CompanyNameSpouse, m =>
                    m.MapFrom(s => s.P4IsSpouseCurrentlyEmployed == true
                        ? s.SelectedSpousesEmployer.ID.ToString(CultureInfo.InvariantCulture)
                        : null))

                .ForMember(d => d.P4SpouseDateOfRetirement, m =>
                    m.MapFrom(s => s.P4IsSpouseCurrentlyEmployed == true ? new DateTime() : s.P4SpousesDateOfRetirement))
                .ForMember(d => d.P4SelfEmploy20OrMore, m =>
                    m.MapFrom(s => s.P4SpouseEmploy20OrMore || s.P4SelfEmploy20OrMore ? true : (bool?)null))



                .ForMember(d => d.SpouseEmployerHealthPlanManager, m => m.MapFrom(s => s.P4GhpBasedOnSpouseEmp
                == true && s.P4SpouseEmploy20OrMore
                    ? s.SelectedSpousesGhpP4.Insurer.ID
                    : (s.SelectedGhpP4 != null && s.P4SelfEmploy20OrMore ? s.SelectedGhpP4.Insurer.ID : (long?)null)))
                
                .ForMember(d => d.P4AreYouCurrentlyEmployed, m => m.MapFrom(s => s.P4AreYouCurrentlyEmployed))
                .ForMember(d => d.P4GhpBasedOnSpouseEmp, m => m.MapFrom(s => s.P4GhpBasedOnSpouseEmp))
                
                .ForMember(d => d.SpouseEmployerPolicyOrIdNumber, m => m.MapFrom(s => s.P4GhpBasedOnSpouseEmp == true && s.P4SpouseEmploy20OrMore
                    ? s.SelectedSpousesGhpP4.PolicyHolder.PolicyNumber
                    :(s.SelectedGhpP4 != null && s.P4SelfEmploy20OrMore ? s.SelectedGhpP4.PolicyHolder.PolicyNumber : null)))
                .ReverseMap();

            // This is a global converter, so it applies to every bool? to DateTime? member pair
            // AutoMapper meets with no explicit rule, in any map. Null and false give a null date.
            // True gives the current local time at the moment of mapping, not a stored date.
            // Mapping the same true twice yields two different timestamps.
            Mapper.CreateMap<bool?, DateTime?>().ConvertUsing(b => (b == null || b == false) ? (DateTime?)null : DateTime.Now);
            // This is the companion converter for the other direction. Any date value, even
            // DateTime.MinValue, becomes true, and a null date becomes false rather than a null
            // bool. A tri-state null answer therefore cannot be rebuilt from a date.
            Mapper.CreateMap<DateTime?, bool?>().ConvertUsing(b => (b == null) ? false : (bool?)true);

            // Same-type maps allow Mapper.Map(source, existing) to copy one instance onto another
            // of the same type. This can be used to refresh or snapshot a record without replacing
            // the reference.
            Mapper.CreateMap<MedicareEligibility, MedicareEligibility>();
            // A copy from one MedicareEligibilityViewModel to another matches members by name
            // only. None of the Yes-or-null translation above runs, so a No answer copied this way
            // stays No. The global bool?/DateTime? converters are not used either, because each
            // pair of matched members has the same type on both sides.
            Mapper.CreateMap<MedicareEligibilityViewModel, MedicareEligibilityViewModel>();
            // A RailroadEligibility copy takes IsLifeTimeEmployeeIdEmptyOrUnknown and its spouse
            // member straight from the source. The AfterMap steps belong only to the two
            // view-model-to-record maps above and do not run during this copy.
            Mapper.CreateMap<RailroadEligibility, RailroadEligibility>();
            // A copy of a RailroadEligibilityViewModel keeps both employee-id flags exactly as the
            // source holds them. The record-to-screen map pairs the flags: a true lifetime flag
            // shows the plain flag as false, and a false one leaves it null. This copy does not
            // rebuild that pairing, so a copied instance carries whatever combination the source
            // had.
            Mapper.CreateMap<RailroadEligibilityViewModel, RailroadEligibilityViewModel>();
            // An MspSurvey copy carries ReasonMedicareSecondary and the gated P1, P2 and P4 values
            // as they are stored. The questionnaire map's rules apply only when mapping from
            // MspQuestionaireViewModel. Those rules include building the reason letter from the
            // three IsReason flags and nulling a date or claim number when its gate answer is not
            // true.
            Mapper.CreateMap<MspSurvey, MspSurvey>();
            // CompletedBy and CompletedById are copied here as two separate members. The
            // record-to-screen map derives both from WhoCompletedTheForm, but this copy does not
            // check one against the other. A copy is consistent only when its source was.
            Mapper.CreateMap<MspSurveyViewModel, MspSurveyViewModel>();
            // Short-survey copies keep CompletedBy and MedicareSecondaryReasonId under their
            // screen names. The renaming to and from ShortSurveyComppletedBy happens only between
            // this view model and MspSurvey.
            Mapper.CreateMap<MspShortSurveyViewModel, MspShortSurveyViewModel>();
            // PlanInfo copies match by name with no custom rule, the same convention PlanInfo uses
            // toward the view-model InsurancePlan above. Mapping into an existing PlanInfo
            // therefore writes only the members whose names match on both sides.
            Mapper.CreateMap<PlanInfo, PlanInfo>();


            // Each screen is created and placed by Prism when its region first appears.
            // Registration here only records which view type belongs to which region name.
            regionManager.RegisterViewWithRegion(RegionNames.MedicareEligibility, typeof(MedicareEligibilityView));
            // The Medicare edit screen has a region name separate from the Medicare eligibility
            // region on the line above. Each screen is built only when its own region name
            // appears, and showing one does not create the other. A second RegisterViewWithRegion
            // call with the same name would add another view to that region instead of replacing
            // this one.
            regionManager.RegisterViewWithRegion(RegionNames.MedicareEditInsurance, typeof(MedicareEditView));
            // Railroad eligibility follows the Medicare pattern with its own region constant. A
            // host that defines only the Medicare region name never causes this railroad view to
            // be built.
            regionManager.RegisterViewWithRegion(RegionNames.RailroadEligibility, typeof(RailroadEligibilityView));
            // The railroad edit screen is registered apart from railroad eligibility, in the same
            // way the Medicare pair is split above. Each of the two railroad screens appears only
            // where its own region name is used.
            regionManager.RegisterViewWithRegion(RegionNames.RailroadEditInsurance, typeof(RailroadEditView));
            // The short survey has a region name of its own, distinct from the full questionnaire
            // on the next line. A host can place either survey screen without the other.
            regionManager.RegisterViewWithRegion(RegionNames.MspShortSurvey, typeof(MspShortSurveyView));
            // Each of the six calls targets a different region name, so their order does not
            // change which view each region receives. Order would matter only if two views were
            // registered under one name, where Prism adds them to the region in registration
            // order.
            regionManager.RegisterViewWithRegion(RegionNames.MspQuestionaire, typeof(MspQuestionaireView));
        }
    }
}
