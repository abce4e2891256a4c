/*
 * Registers two-way AutoMapper maps between insurer and employer group insurance records and the
 * view models that edit them. Going forward, lookup references such as State, BillingState and
 * RxBillingStatus shrink to their Id, and each nullable flag becomes YES, NO or NOT ENTERED text.
 * On the way back through ReverseMap, only RxBillingStatus and the flags get explicit rules, and
 * RxBillingStatus is rebuilt as a new object that carries just the Id. The maps live in
 * AutoMapper's static Mapper, so AutoMapperRegister has to run before any Mapper.Map call between
 * these types.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.ViewModels;
using AutoMapper;

namespace Brinotec.Modules.PatientInsurance
{
    public partial class PatientInsuranceModule : IModule
    {
        #region IModule Members

        /// <summary>
        /// Worked round trip for one flag: Insurer.PlanNameRequired set to false gives the text NO.
        /// On save, NO differs from NOT ENTERED, so the reverse rule evaluates NO == YES and stores
        /// false. The comparison is exact and case-sensitive, so lower-case yes, or null text, also
        /// comes back as false; only NOT ENTERED gives null. A null RxStatusId gives a null
        /// RxBillingStatus rather than an object with a null Id. The popup map also takes
        /// InsuranceId from the insurer's ID, which the item-edit map does not.
        /// </summary>
        public static void AutoMapperRegister()
        {

            // A null nullable flag becomes "NOT ENTERED", true becomes "YES" and false becomes
            // "NO". Example: NetworkProvider null shows "NOT ENTERED", and saving "NOT ENTERED"
            // gives null again.
            Mapper.CreateMap<Insurer, InsuranceMaintenanceItemEditViewModel>()
               .ForMember(m => m.StateId, m => m.MapFrom(source => source.State == null ? null : source.State.Id))
               .ForMember(m => m.BillingStateId, m => m.MapFrom(source => source.BillingState == null ? null : source.BillingState.Id))
               .ForMember(m => m.StatusId, m => m.MapFrom(source => source.Status == null ? null : source.Status.Id))
               .ForMember(m => m.RxStatusId, m => m.MapFrom(source => source.RxBillingStatus == null ? null : source.RxBillingStatus.Id))
               .ForMember(m => m.NetworkProvider, m => m.MapFrom(s => (s.NetworkProvider != null ? (bool)s.NetworkProvider == true ? "YES" : "NO" : "NOT ENTERED")))
               .ForMember(m => m.MedicaidCoverageRequired, m => m.MapFrom(s => (s.MedicaidCoverageRequired != null ? (bool)s.MedicaidCoverageRequired == true ? "YES" : "NO" : "NOT ENTERED")))
               .ForMember(m => m.MedicaidRateCodeRequired, m => m.MapFrom(s => (s.MedicaidRateCodeRequired != null ? (bool)s.MedicaidRateCodeRequired == true ? "YES" : "NO" : "NOT ENTERED")))
               .ForMember(m => m.PlanNameRequired, m => m.MapFrom(s => (s.PlanNameRequired != null ? (bool)s.PlanNameRequired == true ? "YES" : "NO" : "NOT ENTERED")))
               .ReverseMap()
               .ForMember(m => m.RxBillingStatus, m => m.MapFrom(source => source.RxStatusId == null ? null : new RxBillingStatus { Id = source.RxStatusId }))
               .ForMember(m => m.NetworkProvider, m => m.MapFrom(s => (s.NetworkProvider != "NOT ENTERED" ? s.NetworkProvider == "YES" : (bool?)null)))
                .ForMember(m=>m.PlanNameRequired, m => m.MapFrom(s=> (s.PlanNameRequired != "NOT ENTERED" ? s.PlanNameRequired == "YES" : (bool?) null)))
               .ForMember(m => m.MedicaidCoverageRequired, m => m.MapFrom(s => (s.MedicaidCoverageRequired != "NOT ENTERED" ? s.MedicaidCoverageRequired == "YES" : (bool?) null)))
               .ForMember(m => m.MedicaidRateCodeRequired, m => m.MapFrom(s => (s.MedicaidRateCodeRequired != "NOT ENTERED" ? s.MedicaidRateCodeRequired == "YES" : (bool?)null)));

            // The group's visit types fill the editor's visit type list as they are.
            Mapper.CreateMap<EmployerGroupInsurance, EmployerGroupInsuranceMaintenanceItemEditViewModel>()
                .ForMember(m => m.GroupInsuranceId, m => m.MapFrom(s => s.ID))
                .ForMember(m => m.GroupName, m => m.MapFrom(s => s.GroupName))
                .ForMember(m => m.GroupNumber, m => m.MapFrom(s => s.GroupNumber))
                .ForMember(m => m.GroupInsuranceVisitTypeList, m => m.MapFrom(s => s.VisitTypes))

                .ReverseMap()
                .ForMember(m => m.GroupName, m => m.MapFrom(s => s.GroupName))
                .ForMember(m => m.GroupNumber, m => m.MapFrom(s => s.GroupNumber))
                .ForMember(m => m.VisitTypes, m => m.MapFrom(s => s.GroupInsuranceVisitTypeList));


            // A missing VisitType gives a null VisitTypeId instead of a null dereference.
            Mapper.CreateMap<EmployerGroupInsuranceVisitType, EmployerGroupInsuranceVisitTypeViewModel>()
                .ForMember(m => m.EmployerGroupInsuranceVisitTypeId, m => m.MapFrom(s => s.ID))
                .ForMember(m => m.VisitTypeId, m => m.MapFrom(s => s.VisitType == null ? (long?)null : s.VisitType.ID))
                .ForMember(m => m.VisitTypeGroupNumber, m => m.MapFrom(s => s.GroupNumberVisitSpecific))
                .ReverseMap();

            // The popup repeats the item-edit rules except StatusId; any change to the flag text
            // must be made in both maps.
            Mapper.CreateMap<Insurer, InsurancePopupEditViewModel>()
                .ForMember(m => m.InsuranceId, m => m.MapFrom(s => s.ID))
                .ForMember(m => m.StateId, m => m.MapFrom(source => source.State == null ? null : source.State.Id))
                .ForMember(m => m.BillingStateId, m => m.MapFrom(source => source.BillingState == null ? null : source.BillingState.Id))
                .ForMember(m => m.RxStatusId, m => m.MapFrom(source => source.RxBillingStatus == null ? null : source.RxBillingStatus.Id))
                .ForMember(m => m.NetworkProvider, m => m.MapFrom(s => (s.NetworkProvider != null ? (bool)s.NetworkProvider == true ? "YES" : "NO" : "NOT ENTERED")))
                .ForMember(m => m.MedicaidCoverageRequired, m => m.MapFrom(s => (s.MedicaidCoverageRequired != null ? (bool)s.MedicaidCoverageRequired == true ? "YES" : "NO" : "NOT ENTERED")))
                .ForMember(m => m.MedicaidRateCodeRequired, m => m.MapFrom(s => (s.MedicaidRateCodeRequired != null ? (bool)s.MedicaidRateCodeRequired == true ? "YES" : "NO" : "NOT ENTERED")))
                .ForMember(m => m.PlanNameRequired, m => m.MapFrom(s => (s.PlanNameRequired != null ? (bool)s.PlanNameRequired == true ? "YES" : "NO" : "NOT ENTERED")))
                .ReverseMap()
                .ForMember(m => m.RxBillingStatus, m => m.MapFrom(source => source.RxStatusId == null ? null : new RxBillingStatus { Id = source.RxStatusId }))
                .ForMember(m => m.NetworkProvider, m => m.MapFrom(s => (s.NetworkProvider != "NOT ENTERED" ? s.NetworkProvider == "YES" : (bool?)null)))
                .ForMember(m => m.PlanNameRequired, m => m.MapFrom(s => (s.PlanNameRequired != "NOT ENTERED" ? s.PlanNameRequired == "YES" : (bool?)null)))
                .ForMember(m => m.MedicaidCoverageRequired, m => m.MapFrom(s => (s.MedicaidCoverageRequired != "NOT ENTERED" ? s.MedicaidCoverageRequired == "YES" : (bool?)null)))
                .ForMember(m => m.MedicaidRateCodeRequired, m => m.MapFrom(s => (s.MedicaidRateCodeRequired != "NOT ENTERED" ? s.MedicaidRateCodeRequired == "YES" : (bool?)null)));
              
        }
        #endregion
    }
}
