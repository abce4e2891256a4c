/*
 * Registers AutoMapper mappings between the API's DTO types and this module's client models and
 * view models, using AutoMapper's static Mapper so that any later Mapper.Map call in the
 * application can use them. All registration runs in the constructor, which MEF calls when it
 * creates the exported module, and Initialize adds nothing. Most pairs are mapped both ways with
 * ReverseMap and rely on matching property names. The explicit member rules cover three cases:
 * properties whose names differ, nested objects reduced to ids, and values that come from the
 * running application rather than from the source object.
 */
using System;
using AutoMapper;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Brinotec.Api.Models;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Model;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Services;
using Brinotec.Modules.PatientProfile.View;
using Brinotec.Modules.PatientProfile.ViewModels;
using AddressHistory = Brinotec.Modules.PatientProfile.Models.AddressHistory;
using ContactAddressHistory = Brinotec.Modules.PatientProfile.Models.ContactAddressHistory;
using EligibilityModifiers = Brinotec.Modules.PatientProfile.Models.EligibilityModifiers;
using Flag = Brinotec.Modules.PatientProfile.Models.Flag;
using FlagCategory = Brinotec.Modules.PatientProfile.Models.FlagCategory;
using InternetAccessQuestion = Brinotec.Modules.PatientProfile.Models.InternetAccessQuestion;
using PatientInsurancePlan = Brinotec.Modules.PatientProfile.Models.PatientInsurancePlan;
using PatientProgram = Brinotec.Modules.PatientProfile.Models.PatientProgram;
using PatientProgramStatus = Brinotec.Modules.PatientProfile.Models.PatientProgramStatus;
using PatientsProfile = Brinotec.Modules.PatientProfile.Models.PatientsProfile;
using PotentialOverlappingPatient = Brinotec.Modules.PatientProfile.Models.PotentialOverlappingPatient;
using PrfAssignment = Brinotec.Modules.PatientProfile.Models.PrfAssignment;
using PrfLocalFlag = Brinotec.Modules.PatientProfile.Models.PrfLocalFlag;
using Relationship = Brinotec.Modules.PatientProfile.Models.Relationship;

namespace Brinotec.Modules.PatientProfile
{
    [ModuleExport(typeof(PatientProfileModule))]
    public partial class PatientProfileModule : IModule
    {
    	/// <summary>
    	/// Each CreateMap here writes into AutoMapper's shared static configuration, so these
    	/// mappings are only available once this module has been constructed.
    	/// </summary>
    	public PatientProfileModule()
        {
            // ReverseMap returns the reverse expression, so the ForMember calls chained after it
            // configure the EligibilityModifiers to DTO direction, not the DTO to model direction.
            Mapper.CreateMap<ApiModel.EligibilityModifiersDto, EligibilityModifiers>()
                .ReverseMap()
                .ForMember(m => m.Name, m => m.MapFrom(source => source.Name))
                .ForMember(m => m.Code, m => m.MapFrom(source => source.Code));

			Mapper.CreateMap<EligibilityModifiers, ApiModel.EligibilityModifiersDto>()
                .ForMember(m => m.Name, m => m.MapFrom(source => source.Name))
                .ForMember(m => m.Code, m => m.MapFrom(source => source.Code));

			// On the Employer to DTO direction, the nested State object is reduced to its Id, and
			// an Employer with no State gives a null State on the DTO.
			Mapper.CreateMap<ApiModel.EmployerDto, Employer>()
                .ReverseMap()
                .ForMember(m => m.State, m => m.MapFrom(source => source.State == null ? null : source.State.Id));

            Mapper.CreateMap<Employer, ApiModel.EmployerDto>()
                .ForMember(m => m.State, m => m.MapFrom(source => source.State == null ? null : source.State.Id));

			Mapper.CreateMap<ApiModel.PatientProgramDto, PatientProgram>()
				.ReverseMap();
			Mapper.CreateMap<ApiModel.PatientProgramStatusDto, PatientProgramStatus>()
				.ReverseMap();

            // This mapping relies only on matching property names, in both directions.
            Mapper.CreateMap<ApiModel.PatientProfileDto, PatientsProfile>()
                .ReverseMap();

            // The chained rules apply when a RegisterPatientViewModel is turned into a
            // PatientProfileDto. DivisionId is taken from the current division in the application
            // context, not from the form. A missing community gives CommunityId 0 rather than
            // null, while a missing tribe or language gives null.
            Mapper.CreateMap<ApiModel.PatientProfileDto, RegisterPatientViewModel>()
                .ReverseMap()
                .ForMember(m => m.DivisionId, m => m.MapFrom(s => s.AppContext.CurrentDivision.ID.ToString()))
                .ForMember(m => m.TribeId, m => m.MapFrom(s => s.SelectedTribe == null ? null : s.SelectedTribe.ID))
                .ForMember(m => m.CommunityId,
                    m => m.MapFrom(s => s.CurrentCommunity == null ? 0 : s.CurrentCommunity.ID))
                .ForMember(m => m.PrimaryLanguage,
                    m => m.MapFrom(s => s.PrimaryLanguage == null ? null : s.PrimaryLanguage.ID));

            // The model's SocialSecurityNumber is renamed to Ssn on the DTO, and ReverseMap lets
            // the same pair map back.
            Mapper.CreateMap<PatientDemographics, ApiModel.PatientDemographicsDto>()
                .ForMember(o => o.Ssn, o => o.MapFrom(s => s.SocialSecurityNumber))
                .ReverseMap();

            // InterpreterPatientLanguages is always null on a DTO made from this view model,
            // whatever the view model holds.
            Mapper.CreateMap<LanguagesEditViewModel, ApiModel.PatientDemographicsDto>()
                .ForMember(x => x.InterpreterPatientLanguages, x => x.UseValue(null))
                .ReverseMap();

            Mapper.CreateMap<Address, ApiModel.AddressDto>()
                .ForMember(o => o.NonUsZipCode, o => o.MapFrom(s => s.NonUsZipCode))
                .ReverseMap();

            // The community ID is formatted with the invariant culture, so 1234 becomes "1234"
            // with no locale digit grouping.
            Mapper.CreateMap<AddressEditViewModel, ApiModel.AddressDto>()
                .ForMember(o => o.CommunityId, o => o.MapFrom(s => s.CurrentCommunity == null ? null : s.CurrentCommunity.ID.ToString(System.Globalization.CultureInfo.InvariantCulture)))
                .ReverseMap();

            // Address fields are flattened onto the demographics DTO. A null Address gives null
            // street, city and zip rather than throwing.
            Mapper.CreateMap<PatientDemographics, ApiModel.PatientDemographicsDto>()
                .ForMember(o => o.StreetLine1, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.StreetLine1))
                .ForMember(o => o.StreetLine2, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.StreetLine2))
                .ForMember(o => o.StreetLine3, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.StreetLine3))
                .ForMember(o => o.City, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.City))
                .ForMember(o => o.Zip, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.ZipCode));

            // Tribe is built as a new object with only ID set from TribeId, so its other
            // properties stay at their defaults.
            Mapper.CreateMap<ApiModel.TribalEnrollmentQuestionnaireDto, PatientsProfile>()
                .ForMember(p => p.Tribe, p => p.MapFrom(s => new Tribe { ID = s.TribeId }));
			Mapper.CreateMap<ApiModel.TribalEnrollmentQuestionnaireDto, TribalEditViewModel>()
				.ReverseMap();
			Mapper.CreateMap<ApiModel.TribalEnrollmentQuestionnaireDto, AddOtherTribeViewModel>()
				.ReverseMap();

			Mapper.CreateMap<ApiModel.PatientAliasDto, AddAliasViewModel>()
				.ReverseMap();

			// Only the DTO to view model direction is registered for this pair.
			Mapper.CreateMap<ApiModel.PatientProfileDto, ChangeHrnViewModel>();

            // The question value is mapped explicitly in the view model to DTO direction, and
            // ReverseMap adds the way back.
            Mapper.CreateMap<InternetAccessEditViewModel, ApiModel.InternetAccessQuestionDto>()
                .ForMember(c => c.AllInternetAccessQuestionValue, c => c.MapFrom(s => s.AllInternetAccessQuestionValue))
				.ReverseMap();
			Mapper.CreateMap<InternetAccessQuestion, ApiModel.InternetAccessQuestionDto>()
                .ForMember(x => x.AllInternetAccessQuestionValue, x => x.MapFrom(s => s.AllInternetAccessQuestionValue))
                .ForMember(x => x.InternetAccessSpec, x => x.MapFrom(s => s.InternetAccessSpec))
                .ForMember(x => x.InternetAccessSpecDate, x => x.MapFrom(s => s.InternetAccessSpecDate))
				.ReverseMap();

			// Flag, log, category, status and relationship pairs below map purely by matching
			// property names, both ways.
			Mapper.CreateMap<ApiModel.PatientFlagDto, PatientFlag>()
				.ReverseMap();
			Mapper.CreateMap<ApiModel.PatientFlagLogDto, PatientFlagLog>()
				.ReverseMap();

			Mapper.CreateMap<ApiModel.FlagDto, Flag>()
				.ReverseMap();
			Mapper.CreateMap<ApiModel.FlagCategoryDto, FlagCategory>()
				.ReverseMap();

			Mapper.CreateMap<ApiModel.PatientStatusChangeReasonDto, PatientStatusChangeReason>()
				.ReverseMap();

			Mapper.CreateMap<ApiModel.PatientStatusTypeDto, PatientStatusType>()
				.ReverseMap();

			Mapper.CreateMap<ApiModel.PotentialOverlappingPatientDto, PotentialOverlappingPatient>()
				.ReverseMap();

			Mapper.CreateMap<ApiModel.RelationshipDto, Relationship>()
				.ReverseMap();

            // The model's Ssn is mapped to the DTO's SSN member, which differs in casing.
            Mapper.CreateMap<Contact, ApiModel.ContactDto>()
                .ForMember(c => c.SSN, c => c.MapFrom(s => s.Ssn))
                .ForMember(c => c.HomePhone, c => c.MapFrom(s => s.HomePhone))
                .ReverseMap();
			Mapper.CreateMap<EmergencyContactEditViewModel, ApiModel.ContactDto>()
				.ForMember(c => c.SSN, c => c.MapFrom(s => s.Ssn))
                .ReverseMap();
            Mapper.CreateMap<Address, ApiModel.AddressDto>()
                .ForMember(c => c.NonUsZipCode, c => c.MapFrom(s => s.NonUsZipCode))
                .ForMember(c => c.StreetLine3, c => c.MapFrom(s => s.StreetLine3))
                .ReverseMap();

            // The view model's NumberOfDependents is mapped to the DTO's differently spelled
            // NumberOfDependants.
            Mapper.CreateMap<FamilyEditViewModel, ApiModel.ContactDto>()
                .ForMember(c => c.NumberOfDependants, c => c.MapFrom(s => s.NumberOfDependents))
				.ReverseMap();

            Mapper.CreateMap<Contact, ApiModel.ContactDto>()
                .ForMember(c => c.SSN, c => c.MapFrom(s => s.Ssn))
                .ForMember(c => c.HomePhone, c => c.MapFrom(s => s.HomePhone))
                .ReverseMap();
			Mapper.CreateMap<NextOfKinEditViewModel, ApiModel.ContactDto>()
				.ForMember(c => c.SSN, c => c.MapFrom(s => s.Ssn))
				.ReverseMap();
            Mapper.CreateMap<Address, ApiModel.AddressDto>()
                .ForMember(c => c.NonUsZipCode, c => c.MapFrom(s => s.NonUsZipCode))
                .ForMember(c => c.StreetLine3, c => c.MapFrom(s => s.StreetLine3))
                .ReverseMap();
            Mapper.CreateMap<Address, ApiModel.AddressDto>()
                .ForMember(c => c.NonUsZipCode, c => c.MapFrom(s => s.NonUsZipCode))
                .ForMember(c => c.StreetLine3, c => c.MapFrom(s => s.StreetLine3))
                .ReverseMap();
            // Address history is filled from an AddressDto by property name, and ReverseMap gives
            // the opposite direction.
            Mapper.CreateMap<ApiModel.AddressDto, ContactAddressHistory>()
                .ReverseMap();

			// Service is set to true on every VeteranDto made from this view model, whatever the
			// view model contains.
			Mapper.CreateMap<VeteranEditViewModel, ApiModel.VeteranDto>()
                .ForMember(v => v.Service, v => v.MapFrom(s => true))
				.ReverseMap();

            // PrfLocalFlag and Person are created as stubs that carry only the ids from the DTO,
            // and ActionablePRF is mapped to ActionablePrf across the casing difference.
            Mapper.CreateMap<ApiModel.PrfAssignmentDto, PrfAssignment>()
                .ForMember(d => d.PrfLocalFlag, d => d.MapFrom(s => new PrfLocalFlag { ID = s.PrfLoaclFlagID }))
                .ForMember(p => p.Person, opt => opt.MapFrom(src => new Person {ID = src.PersonID}))
                .ForMember(d => d.ActionablePrf, d => d.MapFrom(s => s.ActionablePRF))
                .ReverseMap();

            // AssignedTo is read from the current user at the moment of mapping, so the same view
            // model mapped under another login gets a different value.
            Mapper.CreateMap<PatientFlagsEditViewModel, ApiModel.PatientFlagDto>()
                .ForMember(x => x.AssignedTo, m => m.MapFrom(s => Brinotec.Client.Infrastructure.UIContext.AppContext.CurrentUser.ID))
			    .ReverseMap();
		}

        /// <summary>
        /// Initialize adds nothing, because every mapping is already registered by the constructor.
        /// </summary>
        public void Initialize()
        {
        }
    }
}
