/*
 * Sets up the ADT module when it loads by filling in AutoMapper's static configuration and then
 * adding a fixed set of registration objects. The maps translate between the ADT view models, the
 * shared models and the movement and admission records. Many of them flatten referenced objects
 * into plain IDs, and each map states its own null default. Because the maps live in the static
 * Mapper, any later call to Mapper.Map in the process can use them once Initialize has run.
 */
using System.ComponentModel.Composition;
using System.Linq;
using AutoMapper;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Brinotec.ClientApp.Infrastructure.Services;
using Brinotec.Modules.Adt.Registration;
using Brinotec.Modules.Adt.Shared;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.ViewModels;
using Brinotec.Modules.Adt.Views;

namespace Brinotec.Modules.Adt
{
    /// <summary>
    /// The MEF export lets the Prism module catalog find this class and call Initialize without a
    /// direct reference to it.
    /// </summary>
    [ModuleExport(typeof(AdtModule))]
    public class AdtModule : IModule
    {
        #region IModule Members

        public void Initialize()
        {
            // Flattens each referenced shared object into its ID for the unqualified destination
            // type. A missing reference becomes null, except ClinicalRecordBriefFormat, which
            // becomes 0.
            Mapper.CreateMap<Shared.Models.GarralinAdtParameters, GarralinAdtParameters>()
               .ForMember(x => x.Division, m => m.MapFrom(s => s.Division == null ? null : s.Division.ID))
               .ForMember(x => x.AdmissionRequestClinic, m => m.MapFrom(s => s.AdmissionRequestClinic == null ? null : s.AdmissionRequestClinic.ID))
               .ForMember(x => x.ClinicalRecordBriefFormat, m => m.MapFrom(s => s.ClinicalRecordBriefFormat != null ? s.ClinicalRecordBriefFormat.ID : 0))
               .ForMember(x => x.FinalASheetDefault, m => m.MapFrom(s => s.FinalASheetDefault == null ? null : s.FinalASheetDefault.Id))
               .ForMember(x => x.DaySurgeryHospitalLocation, m => m.MapFrom(s => s.DaySurgeryHospitalLocation == null ? null : s.DaySurgeryHospitalLocation.ID));

            // This self-map of the shared parameters lets one instance be mapped onto another.
            // AdmissionRequestClinic, DaySurgeryHospitalLocation and ID are named explicitly, and
            // the rest follow AutoMapper's name matching.
            Mapper.CreateMap<Shared.Models.GarralinAdtParameters, Shared.Models.GarralinAdtParameters>()
               .ForMember(x => x.AdmissionRequestClinic, m => m.MapFrom(s => s.AdmissionRequestClinic))
               .ForMember(x => x.DaySurgeryHospitalLocation, m => m.MapFrom(s => s.DaySurgeryHospitalLocation))
               .ForMember(x => x.ID, m => m.MapFrom(s => s.ID));

            // The date is renamed from AuthorizationDate to AuthorizationDateTime because the
            // names differ and would not match by convention.
            Mapper.CreateMap<WardLocationAuthorizationDateViewModel, Shared.Models.WardLocationAuthorizationDate>()
                .ForMember(x => x.AuthorizationDateTime, m => m.MapFrom(s => s.AuthorizationDate))
                .ForMember(x => x.NumberOfBedsAuthorized, m => m.MapFrom(s => s.NumberOfBedsAuthorized));

            // The ward ID becomes text here, and having no selected ward gives an empty string
            // rather than null.
            Mapper.CreateMap<RoombedConfigurationBulkBedsViewModel, Shared.Models.RoomBedViewModel>()
                .ForMember(x => x.WardLocationId, m => m.MapFrom(s => s.SelectedAddWard == null ? string.Empty : s.SelectedAddWard.ID.ToString()));

            // TypeOfMovement is found by parsing TypeOfMovementId and searching
            // FacilityMovementTypeList. For example, "12" picks the entry with ID 12, a blank ID
            // or no match gives null, and non-numeric text makes long.Parse throw. RoomBedName
            // checks Any before Single, so a missing bed gives null, while two entries with the
            // same ID make Single throw.
            Mapper.CreateMap<AdmissionTransferViewModel, InpatientMovement>()
                .ForMember(x => x.Datetime, m => m.MapFrom(s => s.Datetime))
                .ForMember(x => x.TypeOfMovement, m => m.MapFrom(s => !string.IsNullOrWhiteSpace(s.TypeOfMovementId) ?
                              s.FacilityMovementTypeList.FirstOrDefault(x => x.ID == long.Parse(s.TypeOfMovementId)) : null))
                .ForMember(x => x.FacilityTreatingSpecialty, m => m.MapFrom(s => s.SelectedFacilityTreatingSpecialty))
                .ForMember(x => x.AdmittingProvider, m => m.MapFrom(s => s.SelectedAdmittingProvider))
                .ForMember(x => x.AttendingPhysician, m => m.MapFrom(s => s.SelectedAttendingPhysician))
                .ForMember(x => x.PrimaryPhysician, m => m.MapFrom(s => s.SelectedPrimaryPhysician))
                .ForMember(x => x.RoomBed, m => m.MapFrom(s => s.RoomBedId))
                .ForMember(x => x.RoomBedName, m => m.MapFrom(s => s.RoomBedList.Any(x => x.ID == s.RoomBedId) ? s.RoomBedList.Single(x => x.ID == s.RoomBedId).Name : null))
                .ForMember(x => x.WardLocation, m => m.MapFrom(s => s.SelectedWardLocation ?? null));
            
            // AdmissionOrCheckinMovement is stored as text and must parse as a long, or the map
            // throws. A movement with no ward yields WardLocationId 0, and a missing attending
            // physician or specialty yields null.
            Mapper.CreateMap<InpatientMovement, AdmissionTransferViewModel>()
                .ForMember(x => x.Datetime, m => m.MapFrom(s => s.Datetime))
                .ForMember(x => x.AdmissionOrCheckinMovementId, m => m.MapFrom(s => long.Parse(s.AdmissionOrCheckinMovement)))
                .ForMember(x => x.RoomBedId, m => m.MapFrom(s => s.RoomBed))
                .ForMember(x => x.ID, m => m.MapFrom(s => s.ID))
                .ForMember(x => x.MovementTypeId, m => m.MapFrom(s => s.TypeOfMovement.ID))
                .ForMember(x => x.AttendingProviderId, m => m.MapFrom(s => s.AttendingPhysician == null ? null : s.AttendingPhysician.Id))
                .ForMember(x => x.SpecialtyId, m => m.MapFrom(s => s.FacilityTreatingSpecialty == null ? null : s.FacilityTreatingSpecialty.ID))
                .ForMember(x => x.WardLocationId, m => m.MapFrom(s => s.WardLocation != null ? s.WardLocation.ID : 0));

            // This uses the same parsing rule for AdmissionOrCheckinMovement as the transfer map.
            // The attending physician's Id fills ProviderId, and no ward ID is mapped.
            Mapper.CreateMap<InpatientMovement, PatientMergeViewModel>()
                .ForMember(x => x.AdmissionOrCheckinMovementId, m => m.MapFrom(s => long.Parse(s.AdmissionOrCheckinMovement)))
                .ForMember(x => x.Datetime, m => m.MapFrom(s => s.Datetime))
                .ForMember(x => x.ID, m => m.MapFrom(s => s.ID))
                .ForMember(x => x.MovementTypeId, m => m.MapFrom(s => s.TypeOfMovement.ID))
                .ForMember(x => x.ProviderId, m => m.MapFrom(s => s.AttendingPhysician == null ? null : s.AttendingPhysician.Id))
                .ForMember(x => x.SpecialtyId, m => m.MapFrom(s => s.FacilityTreatingSpecialty == null ? null : s.FacilityTreatingSpecialty.ID));

            // The merge-discharge map carries the provider, movement type and timing fields but no
            // specialty or ward.
            Mapper.CreateMap<InpatientMovement, MergeDischargeViewModel>()
                .ForMember(x => x.AdmissionOrCheckinMovementId, m => m.MapFrom(s => long.Parse(s.AdmissionOrCheckinMovement)))
                .ForMember(x => x.Datetime, m => m.MapFrom(s => s.Datetime))
                .ForMember(x => x.ProviderId, m => m.MapFrom(s => s.AttendingPhysician == null ? null : s.AttendingPhysician.Id))
                .ForMember(x => x.ID, m => m.MapFrom(s => s.ID))
                .ForMember(x => x.MovementTypeId, m => m.MapFrom(s => s.TypeOfMovement.ID));
                
            // The selected providers are reduced to their Id values and the specialty to its ID,
            // with null when unset. A missing ward gives WardLocationId 0.
            Mapper.CreateMap<PatientAdmissionDetailViewModel, Shared.Models.PatientAdmissionDetail>()
                .ForMember(x => x.AdmittingProvider, m => m.MapFrom(s => s.SelectedAdmittingProvider == null ? null : s.SelectedAdmittingProvider.Id))
                .ForMember(x => x.AttendingProvider, m => m.MapFrom(s => s.SelectedAttendingProvider == null ? null : s.SelectedAttendingProvider.Id))
                .ForMember(x => x.SpecialtyId, m => m.MapFrom(vm => vm.SelectedFacilityTreatingSpecialty == null ? null : vm.SelectedFacilityTreatingSpecialty.ID))
                .ForMember(x => x.WardLocationId, m => m.MapFrom(s => s.SelectedAddWard == null ? 0 : s.SelectedAddWard.ID));

            // This mirrors the movement-to-transfer map, including the numeric parse of
            // AdmissionOrCheckinMovement and the ward fallback to 0, and adds ETABreached.
            Mapper.CreateMap<InpatientAdmission, PatientAdmissionDetailViewModel>()
                .ForMember(x => x.Datetime, m => m.MapFrom(s => s.Datetime))
                .ForMember(x => x.ETABreached, m => m.MapFrom(s => s.ETABreached))
                .ForMember(x => x.ID, m => m.MapFrom(s => s.ID))
                .ForMember(x => x.AdmissionOrCheckinMovementId, m => m.MapFrom(s => long.Parse(s.AdmissionOrCheckinMovement)))
                .ForMember(x => x.RoomBedId, m => m.MapFrom(s => s.RoomBed))
                .ForMember(x => x.MovementTypeId, m => m.MapFrom(s => s.TypeOfMovement.ID))
                .ForMember(x => x.AttendingProviderId, m => m.MapFrom(s => s.AttendingPhysician == null ? null : s.AttendingPhysician.Id))
                .ForMember(x => x.SpecialtyId, m => m.MapFrom(s => s.FacilityTreatingSpecialty == null ? null : s.FacilityTreatingSpecialty.ID))
                .ForMember(x => x.WardLocationId, m => m.MapFrom(s => s.WardLocation != null ? s.WardLocation.ID : 0));

            // Nine registration objects are added one after another, and Register is called only
            // after the last one is added.
            Registrations.AddRegistration(new TransparentNavigationRegistration());
            Registrations.AddRegistration(new InpatientTimeZoneRegistration());
            Registrations.AddRegistration(new AdtRegistrations());
            Registrations.AddRegistration(new BillingRegistrationsRequiredByAdt());
            Registrations.AddRegistration(new TaskMonitorRegistrations());
            Registrations.AddRegistration(new PatientBannerRegistrations());
            Registrations.AddRegistration(new MedicalLabelsRegistration());
            Registrations.AddRegistration(new MedicalLabelsStubsRegistration());
            Registrations.AddRegistration(new ErpRegistrations());
            Registrations.Register();
        }

        #endregion
    }
}
