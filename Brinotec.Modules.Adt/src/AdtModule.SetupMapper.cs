/*
 * Registers AutoMapper maps on the static Mapper for the admission, chart-deficiency,
 * incomplete-chart and site-parameter types. The maps fall into three kinds: self-maps used to
 * copy an object, entity-to-view-model maps, and view-model-to-entity or message maps. Dates
 * stored as DateTime.MinValue in entities become null in view models, and the reverse maps turn
 * null back into DateTime.MinValue, so a round trip keeps an unset date unset. Because the maps
 * are held in the static configuration, SetupMapper has to run before any Mapper.Map call on these
 * type pairs.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Modules.Adt.Views;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.ViewModels;
using AutoMapper;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.AspNet.SignalR.Client.Infrastructure;
using Microsoft.AspNet.SignalR.Client;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt
{
    public partial class AdtModule : IModule
    {
        #region Variables

        private void SetupMapper()
        {
            // Self-map for copying an admission, with FacilityDirectoryExclusion named explicitly
            // and taken from the same member.
            AutoMapper.Mapper.CreateMap<InpatientAdmission, InpatientAdmission>()
                .ForMember(m => m.FacilityDirectoryExclusion, m => m.MapFrom(s => s.FacilityDirectoryExclusion));

            AutoMapper.Mapper.CreateMap<ChartDeficiency, ChartDeficiency>()
                .ForMember(m => m.ID, m => m.MapFrom(s => s.ID))
                .ForMember(m => m.Grouping, m => m.MapFrom(s => s.Grouping));

            #region Mapping: ChartDeficiencyMaintenanceItemEditViewModel => ChartDeficiencyMaintenanceItemEditViewModel
            // When copying an edit item, Active keeps true but turns both false and null into
            // null, so a copy never carries an explicit false.
            AutoMapper.Mapper.CreateMap<ChartDeficiencyMaintenanceItemEditViewModel, ChartDeficiencyMaintenanceItemEditViewModel>()
                .ForMember(m => m.Active, m => m.MapFrom(s => s.Active == true ? true : default(bool?)));
            #endregion

            #region Mapping: ChartDeficiencyMaintenanceItemEditViewModel => ChartDeficiency
            // Active is true only when the item is active; false and null both become false.
            AutoMapper.Mapper.CreateMap<ChartDeficiencyMaintenanceItemEditViewModel, ChartDeficiency>()
                .ForMember(m => m.Active, m => m.MapFrom(s => s.Active == true));
            #endregion

            #region Mapping: IncompleteChartProvider => IncompleteChartProvider
            // An entity-to-entity copy that treats DateTime.MinValue as "no date": a
            // DateDelinquent of MinValue resolves to null, and a DateResolved that is null or
            // MinValue resolves to null.
            AutoMapper.Mapper.CreateMap<IncompleteChartProvider, IncompleteChartProvider>()
                .ForMember(m => m.Provider, m => m.MapFrom(s => s.Provider))
                .ForMember(m => m.ChartDeficiency, m => m.MapFrom(s => s.ChartDeficiency))
                .ForMember(m => m.DateDelinquent, m => m.MapFrom(s => s.DateDelinquent != DateTime.MinValue ? s.DateDelinquent : default(DateTime?)))
                .ForMember(m => m.DateResolved, m => m.MapFrom(s => (!s.DateResolved.HasValue || s.DateResolved.Value == DateTime.MinValue) ? default(DateTime?) : s.DateResolved))
                .ForMember(m => m.ID, m => m.MapFrom(s => s.ID))
                ;
            #endregion

            #region Mapping: IncompleteChartProvider => IncompleteChartDeficiencyViewModel
            // The whole source entity is placed in the view model's IncompleteChartProvider
            // member, so the view model wraps the entity rather than copying its fields.
            AutoMapper.Mapper.CreateMap<IncompleteChartProvider, IncompleteChartDeficiencyViewModel>()
                .ForMember(m => m.IncompleteChartProvider, m => m.MapFrom(s => s))
                ;
            #endregion

            #region Mapping: IncompleteChartDeficiencyViewModel => IncompleteChartProvider
            // The reverse of the map above: the selected provider and deficiency become the
            // entity's references, and a missing date becomes new DateTime(), which is
            // DateTime.MinValue and which the maps at 47 and 72 turn back into null.
            AutoMapper.Mapper.CreateMap<IncompleteChartDeficiencyViewModel, IncompleteChartProvider>()
                .ForMember(m => m.Provider, m => m.MapFrom(s => s.SelectedProvider))
                .ForMember(m => m.ChartDeficiency, m => m.MapFrom(s => s.SelectedChartDeficiency))
                .ForMember(m => m.DateDelinquent, m => m.MapFrom(s => s.DateDelinquent.HasValue ? s.DateDelinquent : new DateTime()))
                .ForMember(m => m.DateResolved, m => m.MapFrom(s => s.DateResolved.HasValue ? s.DateResolved : new DateTime()))
                ;
            #endregion

            #region Mapping: IncompleteChartProvider => PatientIncompleteChartEditViewModel
            // Reference objects are flattened to their ids, with the deficiency id turned into a
            // string, so an ID of 42 becomes "42". The entity's ID becomes IncompleteChartId, and
            // MinValue dates become null as in the copy map at 47.
            AutoMapper.Mapper.CreateMap<IncompleteChartProvider, PatientIncompleteChartEditViewModel>()
                .ForMember(m => m.ProviderId, m => m.MapFrom(s => s.Provider.Id))
                .ForMember(m => m.ChartDeficiencyId, m => m.MapFrom(s => s.ChartDeficiency.ID.ToString()))
                .ForMember(m => m.Comments, m => m.MapFrom(s => s.Comments))
                .ForMember(m => m.DateDeleted, m => m.MapFrom(s => s.DateDeleted))
                .ForMember(m => m.DateDelinquent, m => m.MapFrom(s => s.DateDelinquent != DateTime.MinValue ? s.DateDelinquent : default(DateTime?)))
                .ForMember(m => m.DateResolved, m => m.MapFrom(s => (!s.DateResolved.HasValue || s.DateResolved.Value == DateTime.MinValue) ? default(DateTime?) : s.DateResolved))
                .ForMember(m => m.IncompleteChartId, m => m.MapFrom(s => s.ID));
            #endregion

            #region Mapping: PatientIncompleteChartEditViewModel => IncompleteChartProvider
            // Every member except ID is matched by name, and ID comes from IncompleteChartId, the
            // reverse of the map above.
            AutoMapper.Mapper.CreateMap<PatientIncompleteChartEditViewModel, IncompleteChartProvider>()
                .ForMember(m => m.ID, m => m.MapFrom(s => s.IncompleteChartId));
            #endregion

            #region Mapping: PatientIncompleteChartEditViewModel => PatientIncompleteChartEditViewModel
            // Copying recomputes ChartCodedById and BillPrepDoneById from the selected objects,
            // giving null when nothing is selected instead of keeping a stale id.
            AutoMapper.Mapper.CreateMap<PatientIncompleteChartEditViewModel, PatientIncompleteChartEditViewModel>()
                .ForMember(m => m.ChartCodedById, m => m.MapFrom(s => s.ChartCodedBy == null ? null : s.ChartCodedBy.Id))
                .ForMember(m => m.BillPrepDoneById, m => m.MapFrom(s => s.BillPrepDoneBy == null ? null : s.BillPrepDoneBy.Id))
                .ForMember(m => m.IncompleteChartId, m => m.MapFrom(s => s.IncompleteChartId));
            #endregion

            // Each reference is flattened to its id, giving null when the reference is absent,
            // except ClinicalRecordBriefFormatId, which falls back to 0 (default long).
            // SelectedClinic and SelectedDaySurgeryClinic receive the referenced objects
            // themselves, and the record's ID becomes GarralinAdtParametersId.
            AutoMapper.Mapper.CreateMap<GarralinAdtParameters, AdtSiteParameterConfigurationViewModel>()
                .ForMember(x => x.DivisionId, x => x.MapFrom(s => s.Division == null ? null : s.Division.ID))
                .ForMember(x => x.AdmissionRequestClinicId, x => x.MapFrom(s => s.AdmissionRequestClinic == null ? null : s.AdmissionRequestClinic.ID))
                .ForMember(x => x.ClinicalRecordBriefFormatId, x => x.MapFrom(s => s.ClinicalRecordBriefFormat == null ? default(long) : s.ClinicalRecordBriefFormat.ID))
                .ForMember(x => x.FinalASheetDefaultId, x => x.MapFrom(s => s.FinalASheetDefault == null ? null : s.FinalASheetDefault.Id))
                .ForMember(x => x.DaySurgeryHospitalLocationId, x => x.MapFrom(s => s.DaySurgeryHospitalLocation == null ? null : s.DaySurgeryHospitalLocation.ID))
                .ForMember(x => x.SelectedClinic, x => x.MapFrom(s => s.AdmissionRequestClinic))
                .ForMember(x => x.SelectedDaySurgeryClinic, x => x.MapFrom(s => s.DaySurgeryHospitalLocation))
                .ForMember(x => x.GarralinAdtParametersId, x => x.MapFrom(s => s.ID));

            // DivisionId is mapped explicitly, and the other message members are matched by name.
            AutoMapper.Mapper.CreateMap<AdtSiteParameterConfigurationViewModel, Messages.CreateGarralinAdtParameters>()
                .ForMember(x => x.DivisionId, x => x.MapFrom(s => s.DivisionId));
        }
        #endregion
    }
}
