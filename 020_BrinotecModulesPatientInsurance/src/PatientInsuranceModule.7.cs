using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Brinotec.Client.Infrastructure.Interfaces;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientProfile.Shared.Proxies;
using Brinotec.Modules.PatientProfile.Shared.Services;
using Brinotec.Services.Proxies;
using Brinotec.Services.Services;
using AutoMapper;
using Brinotec.Modules.PatientInsurance.Services;
using Brinotec.Modules.PatientInsurance.Proxies;

namespace Brinotec.Modules.PatientInsurance
{
    /// <summary>
    /// Prism discovers this module through MEF by this export; the exported type must stay the
    /// module class itself.
    /// </summary>
    [ModuleExport(typeof(PatientInsuranceModule))]
    public class PatientInsuranceModule : IModule
    {
        #region IModule Members

        public void Initialize()
        {
            // The setup region must already be registered by the shell when this runs, or the
            // indexer lookup throws.
            var setupRegion = ServiceLocator.Current.GetInstance<IRegionManager>().Regions[RegionNames.SetupRegionName];

            // The view is taken from the view model rather than resolved by name, and
            // "ApplicationTypeMaintenanceView" is the key it is stored under in the region.
            setupRegion.Add(ServiceLocator.Current.
                            GetInstance<ApplicationTypeMaintenanceViewModel>().View, "ApplicationTypeMaintenanceView");

            ServiceLocator.Current.
                GetInstance<IPatientInsuranceModuleService>().Initialize();
            // Maps are registered after the module service has initialized, so work done in that
            // service's Initialize cannot rely on these maps yet.
            AutoMapperRegister();
        }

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
               .ForMember(m => m.RxBillingStatusId, m => m.MapFrom(source => source.RxStatusId))
               .ForMember(m => m.NetworkProvider, m => m.MapFrom(s => (s.NetworkProvider != "NOT ENTERED" ? s.NetworkProvider == "YES" : (bool?)null)))
                .ForMember(m=>m.PlanNameRequired, m => m.MapFrom(s=> (s.PlanNameRequired != "NOT ENTERED" ? s.PlanNameRequired == "YES" : (bool?) null)))
               .ForMember(m => m.MedicaidCoverageRequired, m => m.MapFrom(s => (s.MedicaidCoverageRequired != "NOT ENTERED" ? s.MedicaidCoverageRequired == "YES" : (bool?) null)))
               .ForMember(m => m.MedicaidRateCodeRequired, m => m.MapFrom(s => (s.MedicaidRateCodeRequired != "NOT ENTERED" ? s.MedicaidRateCodeRequired == "YES" : (bool?)null)));

            // VisitTypes maps through the visit-type map below, which must exist before any
            // mapping runs.
            Mapper.CreateMap<EmployerGroupInsurance, EmployerGroupInsuranceViewModel>()
                .ForMember(m => m.ID, m => m.MapFrom(s => s.ID))
                .ForMember(m => m.GroupName, m => m.MapFrom(s => s.GroupName))
                .ForMember(m => m.GroupNumber, m => m.MapFrom(s => s.GroupNumber))
                .ForMember(m => m.VisitTypes, m => m.MapFrom(s => s.VisitTypes))

                .ReverseMap()
                .ForMember(m => m.GroupName, m => m.MapFrom(s => s.GroupName))
                .ForMember(m => m.GroupNumber, m => m.MapFrom(s => s.GroupNumber))
                .ForMember(m => m.VisitTypes, m => m.MapFrom(s => s.VisitTypes));


            // A missing VisitType gives a null GroupVisitTypeId instead of a null dereference.
            Mapper.CreateMap<EmployerGroupInsuranceVisitType, EmployerGroupInsuranceVisitTypeViewModel>()
                .ForMember(m => m.ID, m => m.MapFrom(s => s.ID))
                .ForMember(m => m.GroupVisitTypeId, m => m.MapFrom(s => s.VisitType == null ? (long?)null : s.VisitType.ID))
                .ForMember(m => m.GroupNumberVisitSpecific, m => m.MapFrom(s => s.GroupNumberVisitSpecific))
                .ReverseMap();

            // The popup repeats the item-edit rules except StatusId; any change to the flag text
            // must be made in both maps.
            Mapper.CreateMap<Insurer, InsurancePopupEditViewModel>()
                .ForMember(m => m.ID, m => m.MapFrom(s => s.ID))
                .ForMember(m => m.StateId, m => m.MapFrom(source => source.State == null ? null : source.State.Id))
                .ForMember(m => m.BillingStateId, m => m.MapFrom(source => source.BillingState == null ? null : source.BillingState.Id))
                .ForMember(m => m.RxStatusId, m => m.MapFrom(source => source.RxBillingStatus == null ? null : source.RxBillingStatus.Id))
                .ForMember(m => m.NetworkProvider, m => m.MapFrom(s => (s.NetworkProvider != null ? (bool)s.NetworkProvider == true ? "YES" : "NO" : "NOT ENTERED")))
                .ForMember(m => m.MedicaidCoverageRequired, m => m.MapFrom(s => (s.MedicaidCoverageRequired != null ? (bool)s.MedicaidCoverageRequired == true ? "YES" : "NO" : "NOT ENTERED")))
                .ForMember(m => m.MedicaidRateCodeRequired, m => m.MapFrom(s => (s.MedicaidRateCodeRequired != null ? (bool)s.MedicaidRateCodeRequired == true ? "YES" : "NO" : "NOT ENTERED")))
                .ForMember(m => m.PlanNameRequired, m => m.MapFrom(s => (s.PlanNameRequired != null ? (bool)s.PlanNameRequired == true ? "YES" : "NO" : "NOT ENTERED")))
                .ReverseMap()
                .ForMember(m => m.RxBillingStatusId, m => m.MapFrom(source => source.RxStatusId))
                .ForMember(m => m.NetworkProvider, m => m.MapFrom(s => (s.NetworkProvider != "NOT ENTERED" ? s.NetworkProvider == "YES" : (bool?)null)))
                .ForMember(m => m.PlanNameRequired, m => m.MapFrom(s => (s.PlanNameRequired != "NOT ENTERED" ? s.PlanNameRequired == "YES" : (bool?)null)))
                .ForMember(m => m.MedicaidCoverageRequired, m => m.MapFrom(s => (s.MedicaidCoverageRequired != "NOT ENTERED" ? s.MedicaidCoverageRequired == "YES" : (bool?)null)))
                .ForMember(m => m.MedicaidRateCodeRequired, m => m.MapFrom(s => (s.MedicaidRateCodeRequired != "NOT ENTERED" ? s.MedicaidRateCodeRequired == "YES" : (bool?)null)));
              
        }
        #endregion
    }
}
