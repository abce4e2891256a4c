/*
 * A Prism module, exported through MEF, that on initialization registers AutoMapper maps for
 * scheduling. The maps run from domain models into view models, and from view models into command
 * messages. Because AutoMapper's static Mapper configuration is shared by the whole process, these
 * maps must be registered before any code maps these types. Fields whose names differ, or that can
 * be null, get explicit ForMember rules; every other field is matched by name.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq.Expressions;
using AutoMapper;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.ViewModels;

namespace Brinotec.Modules.Scheduling
{
	/// <summary>
	/// The export lets Prism's MEF bootstrapper discover this module. MEF fills the Import
	/// properties when it composes the module, before Initialize runs.
	/// </summary>
	[ModuleExport(typeof(SchedulingModule))]
	public class SchedulingModule : IModule
	{
		public const string TableMaintenanceSection = "Scheduling";

		[Import]
		public IEventAggregator EventAggregator { get; set; }

		[Import]
		public CompositionContainer Container { get; set; }

		#region Implementation of IModule

		/// <summary>
		/// The only work done at start-up is map registration.
		/// </summary>
		public void Initialize()
		{
			CreateMaps();
		}

		private void CreateMaps()
		{
			#region AddToWaitingList
				
			Mapper.CreateMap<AddToWaitingListViewModel, AddPatientToWaitingList>();
				
			#endregion
				
			#region Clinic Configuration
				
			// The clinic's own Name and ID become the hospital location name and id on the edit
			// view model.
			Mapper.CreateMap<ClinicConfigurationParameters, SchedulingConfigurationEditViewModel>()
							.ForMember(d => d.HospitalLocationName,
									   m => m.MapFrom(s => s.Name))
							.ForMember(d => d.HospitalLocationId,
									   m => m.MapFrom(s => s.ID));
				
				
			// Each reference is checked for null, so a clinic without a division, stop code,
			// credit stop code or treating specialty gets a null id. A clinic without an
			// institution gets an InstitutionId of -1 instead.
			Mapper.CreateMap<ClinicConfigurationParameters, GeneralConfigViewModel>()
							.ForMember(d => d.DivisionId,
									   m => m.MapFrom(s => s.Division == null
															   ? null
															   : s.Division.ID))
							.ForMember(d => d.CreditStopCodeId,
									   m => m.MapFrom(s => s.CreditStopCode == null
																   ? null
																   : s.CreditStopCode.Id))
							.ForMember(d => d.TreatingSpecialtyId,
									   m => m.MapFrom(s => s.TreatingSpecialty == null
																   ? null
																   : s.TreatingSpecialty.ID))
							.ForMember(d => d.StopCodeId,
									   m => m.MapFrom(s => s.StopCode == null
																? null
																: s.StopCode.Id))
							.ForMember(d => d.InstitutionId,
									   m => m.MapFrom(s => s.Institution != null
																  ? s.Institution.ID
																  : -1))
							.ForMember(d => d.SelectedDivision,
									   m => m.MapFrom(s => s.Division))
							.ForMember(d => d.DivisionId,
									   m => m.MapFrom(s => s.Division == null
															   ? null
															   : s.Division.ID));

			Mapper.CreateMap<ClinicConfigurationParameters, SchedulingConfigViewModel>();
			Mapper.CreateMap<SchedulingConfigViewModel, ChangeClinicSchedulingConfig>();

			// Going back to a command, InstitutionId comes from the selected division's
			// institution, or 0 when no division is selected. DivisionId becomes text: a
			// DivisionId of 12 gives "12", and null gives an empty string.
			Mapper.CreateMap<GeneralConfigViewModel, ConfigureGeneralClinicParameters>()
			      .ForMember(d => d.InstitutionId,
			                 m => m.MapFrom(s => s.SelectedDivision != null
			                                     ? s.SelectedDivision.Institution.ID
			                                     : 0))
			      .ForMember(d => d.DivisionId,
			                 m => m.MapFrom(s => s.DivisionId != null
			                                     ? s.DivisionId.ToString()
			                                     : ""));
			#endregion

			#region Clinic Creation

			// A new clinic follows the same institution and division rules as the general
			// configuration command above.
			Mapper.CreateMap<CreateClinicViewModel, CreateClinic>()
			      .ForMember(d => d.InstitutionId,
			                 s => s.MapFrom(f => f.SelectedDivision != null
			                                     ? f.SelectedDivision.Institution.ID
			                                     : 0))
			      .ForMember(d => d.DivisionId,
			                 s => s.MapFrom(f => f.DivisionId != null
			                                     ? f.DivisionId.ToString()
			                                     : ""));

			#endregion
				
			#region Letter Creation
				
			// Letter stores its key as ID, while the view model calls it LetterId; the maps to
			// ChangeLetter and AddLetter match fields by name only.
			Mapper.CreateMap<Letter, LetterEditViewModel>()
							.ForMember(d => d.LetterId, m => m.MapFrom(s => s.ID));
				
			Mapper.CreateMap<LetterEditViewModel, ChangeLetter>();
				
			Mapper.CreateMap<LetterEditViewModel, AddLetter>();
				
			#endregion Letter Creation
				
			#region Access Type Maintenance
			
			// The edit view model has two source maps. The AccessType map fills its identity
			// fields, and the Color map fills its R, G and B channels, so a caller can map both
			// onto the same instance.
			Mapper.CreateMap<AccessType, AccessTypeMaintenanceItemEditViewModel>()
							.ForMember(dest => dest.AccessTypeId,
									   m => m.MapFrom(source => source.ID));
								
			Mapper.CreateMap<System.Windows.Media.Color, AccessTypeMaintenanceItemEditViewModel>()
							.ForMember(dest => dest.R,
									   m => m.MapFrom(source => source.R))
							.ForMember(dest => dest.G,
									   m => m.MapFrom(source => source.G))
							.ForMember(dest => dest.B,
									   m => m.MapFrom(source => source.B));

			// The add and change commands take every field by matching name from the edit view
			// model.
			Mapper.CreateMap<AccessTypeMaintenanceItemEditViewModel, AddAccessType>();

			Mapper.CreateMap<AccessTypeMaintenanceItemEditViewModel, ChangeAccessType>();

			// The popup editor uses the same pair of maps, one from AccessType and one from Color,
			// as the maintenance item editor.
			Mapper.CreateMap<AccessType, AccessTypePopupEditViewModel>()
							.ForMember(dest => dest.AccessTypeId,
									   m => m.MapFrom(source => source.ID));
								
			Mapper.CreateMap<System.Windows.Media.Color, AccessTypePopupEditViewModel>()
							.ForMember(dest => dest.R,
									   m => m.MapFrom(source => source.R))
							.ForMember(dest => dest.G,
									   m => m.MapFrom(source => source.G))
							.ForMember(dest => dest.B,
									   m => m.MapFrom(source => source.B));

			Mapper.CreateMap<AccessTypePopupEditViewModel, AddAccessType>();

			Mapper.CreateMap<AccessTypePopupEditViewModel, ChangeAccessType>();
			
			#endregion
				
			#region Resource Group Maintenance
				
			// Resource group maps have no custom rules, so every field is matched by name in both
			// directions.
			Mapper.CreateMap<SchedulingResourceGroup, ResourceGroupMaintenanceEditViewModel>();
				
			Mapper.CreateMap<ResourceGroupMaintenanceEditViewModel, AddResourceGroup>();
			Mapper.CreateMap<ResourceGroupMaintenanceEditViewModel, ChangeResourceGroup>();
				
			#endregion
		}

		#endregion
	}
}
