using AutoMapper;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance
{
    public partial class PatientInsuranceModule
    {
        /// <summary>
        /// The maps whose members the same-name convention (and AutoMapper's flattening, e.g. StateId
        /// from State.Id) does not cover, beside those of AutoMapperRegister; every other Mapper.Map
        /// of the module's view models, models and messages maps by name.
        /// </summary>
        private static void CreateMaps()
        {
            // The two insurer screens are saved as AddInsurance or ChangeInsurance with the rules of
            // AutoMapperRegister's reverse insurer maps ("YES", "NO" or "NOT ENTERED" back to true,
            // false or null; RxStatusId as RxBillingStatusId).
            Mapper.CreateMap<InsuranceMaintenanceItemEditViewModel, AddInsurance>()
                .ForMember(m => m.RxBillingStatusId, m => m.MapFrom(source => source.RxStatusId))
                .ForMember(m => m.NetworkProvider, m => m.MapFrom(s => (s.NetworkProvider != "NOT ENTERED" ? s.NetworkProvider == "YES" : (bool?)null)))
                .ForMember(m => m.PlanNameRequired, m => m.MapFrom(s => (s.PlanNameRequired != "NOT ENTERED" ? s.PlanNameRequired == "YES" : (bool?)null)))
                .ForMember(m => m.MedicaidCoverageRequired, m => m.MapFrom(s => (s.MedicaidCoverageRequired != "NOT ENTERED" ? s.MedicaidCoverageRequired == "YES" : (bool?)null)))
                .ForMember(m => m.MedicaidRateCodeRequired, m => m.MapFrom(s => (s.MedicaidRateCodeRequired != "NOT ENTERED" ? s.MedicaidRateCodeRequired == "YES" : (bool?)null)));

            Mapper.CreateMap<InsuranceMaintenanceItemEditViewModel, ChangeInsurance>()
                .ForMember(m => m.RxBillingStatusId, m => m.MapFrom(source => source.RxStatusId))
                .ForMember(m => m.NetworkProvider, m => m.MapFrom(s => (s.NetworkProvider != "NOT ENTERED" ? s.NetworkProvider == "YES" : (bool?)null)))
                .ForMember(m => m.PlanNameRequired, m => m.MapFrom(s => (s.PlanNameRequired != "NOT ENTERED" ? s.PlanNameRequired == "YES" : (bool?)null)))
                .ForMember(m => m.MedicaidCoverageRequired, m => m.MapFrom(s => (s.MedicaidCoverageRequired != "NOT ENTERED" ? s.MedicaidCoverageRequired == "YES" : (bool?)null)))
                .ForMember(m => m.MedicaidRateCodeRequired, m => m.MapFrom(s => (s.MedicaidRateCodeRequired != "NOT ENTERED" ? s.MedicaidRateCodeRequired == "YES" : (bool?)null)));

            Mapper.CreateMap<InsurancePopupEditViewModel, AddInsurance>()
                .ForMember(m => m.RxBillingStatusId, m => m.MapFrom(source => source.RxStatusId))
                .ForMember(m => m.NetworkProvider, m => m.MapFrom(s => (s.NetworkProvider != "NOT ENTERED" ? s.NetworkProvider == "YES" : (bool?)null)))
                .ForMember(m => m.PlanNameRequired, m => m.MapFrom(s => (s.PlanNameRequired != "NOT ENTERED" ? s.PlanNameRequired == "YES" : (bool?)null)))
                .ForMember(m => m.MedicaidCoverageRequired, m => m.MapFrom(s => (s.MedicaidCoverageRequired != "NOT ENTERED" ? s.MedicaidCoverageRequired == "YES" : (bool?)null)))
                .ForMember(m => m.MedicaidRateCodeRequired, m => m.MapFrom(s => (s.MedicaidRateCodeRequired != "NOT ENTERED" ? s.MedicaidRateCodeRequired == "YES" : (bool?)null)));

            Mapper.CreateMap<InsurancePopupEditViewModel, ChangeInsurance>()
                .ForMember(m => m.RxBillingStatusId, m => m.MapFrom(source => source.RxStatusId))
                .ForMember(m => m.NetworkProvider, m => m.MapFrom(s => (s.NetworkProvider != "NOT ENTERED" ? s.NetworkProvider == "YES" : (bool?)null)))
                .ForMember(m => m.PlanNameRequired, m => m.MapFrom(s => (s.PlanNameRequired != "NOT ENTERED" ? s.PlanNameRequired == "YES" : (bool?)null)))
                .ForMember(m => m.MedicaidCoverageRequired, m => m.MapFrom(s => (s.MedicaidCoverageRequired != "NOT ENTERED" ? s.MedicaidCoverageRequired == "YES" : (bool?)null)))
                .ForMember(m => m.MedicaidRateCodeRequired, m => m.MapFrom(s => (s.MedicaidRateCodeRequired != "NOT ENTERED" ? s.MedicaidRateCodeRequired == "YES" : (bool?)null)));

            // The eligibility editor holds the sex as GenderId; the eligibility (and the messages
            // made from it, GenderId = Gender.Id) as Gender.
            Mapper.CreateMap<MedicareEligibilityViewModel, MedicareEligibility>()
                .ForMember(d => d.Gender, m => m.MapFrom(s => s.GenderId == null ? null : new Sex { Id = s.GenderId }));

            // The short survey's "completed by" is the survey's WhoCompletedTheForm.
            Mapper.CreateMap<MspSurvey, MspShortSurveyViewModel>()
                .ForMember(d => d.CompletedBy, m => m.MapFrom(s => s.WhoCompletedTheForm));
            Mapper.CreateMap<MspShortSurveyViewModel, MspSurvey>()
                .ForMember(d => d.WhoCompletedTheForm, m => m.MapFrom(s => s.CompletedBy));

            // A changed survey is named by its id.
            Mapper.CreateMap<MspSurvey, ChangeMspSurvey>()
                .ForMember(d => d.SurveyId, m => m.MapFrom(s => s.ID));

            // The name on a railroad coverage period is its MedicareName; the server reads it as
            // RailroadName.
            Mapper.CreateMap<RailroadEligibility, AddRailroadEligibility>()
                .ForMember(d => d.RailroadName, m => m.MapFrom(s => s.MedicareName));
            Mapper.CreateMap<RailroadEligibility, ChangeRailroadEligibility>()
                .ForMember(d => d.RailroadName, m => m.MapFrom(s => s.MedicareName));

            // A new policy holder made from the patient travels inside PolicyHolder; the message
            // carries the holder's fields flat.
            Mapper.CreateMap<PrivateInsuranceEditViewModel, AddPatientAsPolicyHolder>()
                .ForMember(d => d.PolicyHolderName, m => m.MapFrom(s => s.PolicyHolder == null ? null : s.PolicyHolder.PolicyHolderName))
                .ForMember(d => d.GroupId, m => m.MapFrom(s => s.PolicyHolder == null || s.PolicyHolder.Group == null ? null : s.PolicyHolder.Group.ID.ToString()))
                .ForMember(d => d.SexId, m => m.MapFrom(s => s.PolicyHolder == null || s.PolicyHolder.Sex == null ? null : s.PolicyHolder.Sex.Id))
                .ForMember(d => d.DateOfBirth, m => m.MapFrom(s => s.PolicyHolder == null ? null : s.PolicyHolder.DateOfBirth))
                .ForMember(d => d.Street, m => m.MapFrom(s => s.PolicyHolder == null ? null : s.PolicyHolder.Street))
                .ForMember(d => d.City, m => m.MapFrom(s => s.PolicyHolder == null ? null : s.PolicyHolder.City))
                .ForMember(d => d.StateId, m => m.MapFrom(s => s.PolicyHolder == null || s.PolicyHolder.State == null ? null : s.PolicyHolder.State.Id))
                .ForMember(d => d.Zip, m => m.MapFrom(s => s.PolicyHolder == null ? null : s.PolicyHolder.Zip))
                .ForMember(d => d.HolderPhoneNumber, m => m.MapFrom(s => s.PolicyHolder == null ? null : s.PolicyHolder.HolderPhoneNumber))
                .ForMember(d => d.EmploymentStatusId, m => m.MapFrom(s => s.PolicyHolder == null || s.PolicyHolder.EmploymentStatus == null ? null : s.PolicyHolder.EmploymentStatus.Id))
                .ForMember(d => d.EmployerId, m => m.MapFrom(s => s.PolicyHolder == null || s.PolicyHolder.Employer == null ? null : s.PolicyHolder.Employer.ID.ToString()))
                .ForMember(d => d.CardName, m => m.MapFrom(s => s.PolicyHolder == null ? null : s.PolicyHolder.CardName));
        }
    }
}
