/*
 * Registers, in AutoMapper's static Mapper configuration, the maps the module's view models use to
 * turn screens into server messages and ward data into screens. SetupMapper runs first. Then come
 * the popup maps, whose irregular members are supplied by the shared Lambdas instance, the ward
 * and authorization maps in both directions, and plain same-name maps. Any member not named in a
 * ForMember call is matched by name, so renaming a property on either side leaves that member
 * unfilled unless a ForMember is added. All of these maps must be registered before a view model
 * calls Mapper.Map on one of these pairs.
 */
using AutoMapper;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt
{
    public partial class AdtModule
    {
        /// <summary>
        /// The maps the view models use: the screen-to-model maps of SetupMapper, the maps from
        /// the popups to the server's messages (their odd members through the Lambdas), the ward
        /// and authorization maps, and the same-name maps of the other screens to their messages.
        /// </summary>
        private void CreateMaps()
        {
            this.SetupMapper();

            // One shared Lambdas instance supplies the member options: each ForMember below passes
            // one of its members as the configuration for that destination member.
            var lambdas = Lambdas.Instance;

            // Only the six listed members take their value through Lambdas; every other
            // AdmitPatient member is filled from the view model property of the same name.
            Mapper.CreateMap<AdmitPatientViewModel, AdmitPatient>()
                .ForMember(x => x.AdmissionDateTime, lambdas.MapAdmitDatetime)
                .ForMember(x => x.PatientId, lambdas.MapAdmitPatientId)
                .ForMember(x => x.AttendingPhysicianId, lambdas.MapAdmitAttendingPhysicianId)
                .ForMember(x => x.TransferFacilityId, lambdas.MapAdmitTransferFacilityName)
                .ForMember(x => x.FacilityTreatingSpecialtyId, lambdas.MapAdmitTreatingSpecialtyId)
                .ForMember(x => x.AdmittingProviderId, lambdas.MapAdmitAdmittingProviderId);

            // The discharge message gets its date, its patient, admission, ward and transfer
            // facility ids, and its movement type id through Lambdas members rather than same-name
            // properties.
            Mapper.CreateMap<DischargePatientViewModel, DischargePatient>()
                .ForMember(x => x.DischargeDateTime, lambdas.MapDischargeDatetime)
                .ForMember(x => x.TransferFacilityId, lambdas.MapDischargeTransferFacilityId)
                .ForMember(x => x.WardLocationId, lambdas.MapDischargeWardLocationId)
                .ForMember(x => x.PatientId, lambdas.MapDischargePatientId)
                .ForMember(x => x.FacilityMovementTypeId, lambdas.MapDischargeMovementTypeCode)
                .ForMember(x => x.AdmissionId, lambdas.MapDischargeAdmissionId);

            // Provider, specialty and ward transfers each route their date, admission, patient,
            // physician and specialty ids through their own Lambdas members. The specialty member
            // is TreatingSpecialtyId here, FacilityTreatingSpecialtyId for a specialty transfer
            // and SpecialtyId for a ward transfer, so each message keeps its own member name.
            Mapper.CreateMap<TransferProviderViewModel, TransferProvider>()
                .ForMember(x => x.TransferDateTime, lambdas.MapTransferProviderDatetime)
                .ForMember(x => x.AdmissionId, lambdas.MapTransferProviderAdmissionId)
                .ForMember(x => x.AttendingPhysicianId, lambdas.MapTransferProviderAttendingPhysicianId)
                .ForMember(x => x.PatientId, lambdas.MapTransferProviderPatientId)
                .ForMember(x => x.TreatingSpecialtyId, lambdas.MapTransferProviderTreatingSpecialtyId);

            Mapper.CreateMap<TransferSpecialtyViewModel, TransferSpecialty>()
                .ForMember(x => x.TransferDateTime, lambdas.MapTransferSpecialtyDatetime)
                .ForMember(x => x.AdmissionId, lambdas.MapTransferSpecialtyAdmissionId)
                .ForMember(x => x.FacilityTreatingSpecialtyId, lambdas.MapTransferSpecialtyTreatingSpecialtyId)
                .ForMember(x => x.PatientId, lambdas.MapTransferSpecialtyPatientId)
                .ForMember(x => x.AttendingPhysicianId, lambdas.MapTransferSpecialtyAttendingPhysicianId);

            // A bed transfer routes only its date and admission id through Lambdas; all its other
            // members are matched by name.
            Mapper.CreateMap<TransferBedViewModel, TransferBed>()
                .ForMember(x => x.TransferDateTime, lambdas.MapTransferBedDatetime)
                .ForMember(x => x.AdmissionId, lambdas.MapTransferBedAdmissionId);

            // The validator requires the specialty and physician that feed SpecialtyId and
            // AttendingPhysicianId only when a specialty is added with the transfer.
            Mapper.CreateMap<TransferWardViewModel, TransferWard>()
                .ForMember(x => x.TransferDateTime, lambdas.MapTransferWardDatetime)
                .ForMember(x => x.AdmissionId, lambdas.MapTransferWardAdmissionId)
                .ForMember(x => x.SpecialtyId, lambdas.MapTransferWardTreatingSpecialtyId)
                .ForMember(x => x.PatientId, lambdas.MapTransferWardPatientId)
                .ForMember(x => x.AttendingPhysicianId, lambdas.MapTransferWardAttendingPhysicianId);

            // The ward's general settings come from its ward definition; the bed counts are those
            // of the latest authorization of each bed type. SelectedDivision is set by the caller
            // from its division list after the map.
            Mapper.CreateMap<WardLocationConfiguration, GeneralWardConfigurationViewModel>()
                .ForMember(x => x.WardId, m => m.MapFrom(s => s.ID.ToString()))
                .ForMember(x => x.SelectedDivision, lambdas.IgnoreWardMember)
                .ForMember(x => x.DivisionId, lambdas.MapWardDivisionId)
                .ForMember(x => x.SeriouslyIllId, lambdas.MapWardSeriouslyIllId)
                .ForMember(x => x.PrintOrder, lambdas.MapWardGlOrder)
                .ForMember(x => x.Abbreviation, lambdas.MapWardAbbreviation)
                .ForMember(x => x.IcuScuWard, lambdas.MapWardIcuScuWard)
                .ForMember(x => x.ProgressiveCareUnit, lambdas.MapWardProgressiveCareUnit)
                .ForMember(x => x.NumberOfAdultMedicalBeds, lambdas.MapWardAmBeds)
                .ForMember(x => x.NumberOfPediatricMedicalBeds, lambdas.MapWardPmBeds)
                .ForMember(x => x.NumberOfObstetricBeds, lambdas.MapWardObBeds)
                .ForMember(x => x.NumberOfTuberculosisBeds, lambdas.MapWardTbBeds)
                .ForMember(x => x.NumberOfSubstanceAbuseBeds, lambdas.MapWardAlBeds)
                .ForMember(x => x.NumberOfMentalHealthBeds, lambdas.MapWardMhBeds)
                .ForMember(x => x.NumberOfIcuScuBeds, lambdas.MapWardIcBeds)
                .ForMember(x => x.NumberOfPcuBeds, lambdas.MapWardPcBeds)
                .ForMember(x => x.NumberOfAdultSurgicalBeds, lambdas.MapWardAsBeds)
                .ForMember(x => x.NumberOfPediatricSurgicalBeds, lambdas.MapWardPsBeds)
                .ForMember(x => x.NumberOfNewbordBeds, lambdas.MapWardNbBeds)
                .ForMember(x => x.Inactive, lambdas.MapWardInactive)
                .ForMember(x => x.AuthorizationDates, lambdas.MapWardAuthorizationDates);

            // Read authorization rows get their bed type, bed type id, date and bed count through
            // Lambdas members.
            Mapper.CreateMap<AuthorizationDate, WardLocationAuthorizationDateViewModel>()
                .ForMember(x => x.AuthorizationBedType, lambdas.MapAuthorizationBedType)
                .ForMember(x => x.BedTypeId, lambdas.MapAuthorizationBedTypeId)
                .ForMember(x => x.AuthorizationDate, lambdas.MapAuthorizationDateOfAuthorization)
                .ForMember(x => x.NumberOfBedsAuthorized, lambdas.MapAuthorizationNumberOfBeds);

            // Going back, BedType is rebuilt by its own Lambdas member, while the date and count
            // only need MapFrom because the property names differ on the two sides.
            Mapper.CreateMap<WardLocationAuthorizationDateViewModel, AuthorizationDate>()
                .ForMember(x => x.BedType, lambdas.MapViewModelAuthorizationBedType)
                .ForMember(x => x.DateOfAuthorization, m => m.MapFrom(s => s.AuthorizationDate))
                .ForMember(x => x.NumberOfBeds, m => m.MapFrom(s => s.NumberOfBedsAuthorized));

            // The room-bed lists are not filled from the view model; Ignore keeps them out of name
            // matching.
            Mapper.CreateMap<GeneralWardConfigurationViewModel, CreateWard>()
                .ForMember(x => x.RoomBedList, m => m.Ignore());
            // ChangeWard has separate added and removed room-bed lists instead of one, and both
            // are ignored the same way.
            Mapper.CreateMap<GeneralWardConfigurationViewModel, ChangeWard>()
                .ForMember(x => x.AddedRoomBedList, m => m.Ignore())
                .ForMember(x => x.RemovedRoomBedList, m => m.Ignore());

            // The room-bed edit and bulk-bed screens map onto their create and change messages
            // purely by matching names.
            Mapper.CreateMap<RoombedConfigurationEditViewModel, CreateRoomBed>();
            Mapper.CreateMap<RoombedConfigurationEditViewModel, ChangeRoomBed>();
            Mapper.CreateMap<RoombedConfigurationBulkBedsViewModel, CreateRoomBedBulk>();

            // Chart deficiencies map both ways: the stored deficiency fills the edit screen, and
            // the edit screen fills the add or change message.
            Mapper.CreateMap<ChartDeficiency, ChartDeficiencyMaintenanceItemEditViewModel>();
            Mapper.CreateMap<ChartDeficiencyMaintenanceItemEditViewModel, AddChartDeficiency>();
            Mapper.CreateMap<ChartDeficiencyMaintenanceItemEditViewModel, ChangeChartDeficiency>();

            // The site parameter screen maps to its change message by name only.
            Mapper.CreateMap<AdtSiteParameterConfigurationViewModel, ChangeGarralinAdtParameters>();

            // Each id is read through the selected item with a null check, so an empty selection
            // sends a null id; the deficiency ID is sent in string form, so a selected deficiency
            // with ID 42 sends "42".
            Mapper.CreateMap<IncompleteChartDeficiencyViewModel, AddDeficiencyToIncompleteChart>()
                .ForMember(x => x.ProviderId, m => m.MapFrom(s => s.SelectedProvider == null ? null : s.SelectedProvider.Id))
                .ForMember(x => x.ChartDeficiencyId, m => m.MapFrom(s => s.SelectedChartDeficiency == null ? null : s.SelectedChartDeficiency.ID.ToString()));
            // The change message also carries the row's own Id as IncompleteChartDeficiencyId,
            // while the provider and deficiency ids follow the same null rules as the add map.
            Mapper.CreateMap<IncompleteChartDeficiencyViewModel, ChangeIncompleteChartDeficiency>()
                .ForMember(x => x.IncompleteChartDeficiencyId, m => m.MapFrom(s => s.Id))
                .ForMember(x => x.ProviderId, m => m.MapFrom(s => s.SelectedProvider == null ? null : s.SelectedProvider.Id))
                .ForMember(x => x.ChartDeficiencyId, m => m.MapFrom(s => s.SelectedChartDeficiency == null ? null : s.SelectedChartDeficiency.ID.ToString()));

            // Incomplete chart edits map to their change message by name only.
            Mapper.CreateMap<PatientIncompleteChartEditViewModel, ChangePatientIncompleteChart>();
        }
    }
}
