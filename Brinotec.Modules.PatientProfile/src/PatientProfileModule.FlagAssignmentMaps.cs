/*
 * Registers the global AutoMapper maps that convert patient flag assignments between the
 * PrfAssignment model, its DTO and the flag edit and history view models, plus maps between person
 * records and the basic patient info view model. Prism runs this when it initializes the module.
 * Mapper is static, so these maps are shared by the whole application and must exist before any
 * Mapper.Map call on these type pairs. Several maps override single members to turn an id or a
 * nested flag into a number, using -1 when the source is missing.
 */
#region References

using System;
using System.Linq.Expressions;
using AutoMapper;
using FluentValidation;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Conventions;
using Brinotec.Common.Shared;
using Brinotec.Modules.PatientProfile.Conventions;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.ViewModels;
using NLog;

#endregion

namespace Brinotec.Modules.PatientProfile
{
    /// <summary>
    /// Implementation of Prism's <see cref="IModule"/> interface.
    /// </summary>
    // ReSharper disable RedundantNameQualifier
    [ModuleExport(typeof(PatientProfileModule))
    // ReSharper restore RedundantNameQualifier
    ]
    public partial class PatientProfileModule : IModule
    {
        #region Implementation of IModule

        public void Initialize()
        {
            AutoMapper.Mapper.CreateMap<PrfAssignment, PatientFlagsEditViewModel>();
            // FlagName is filled from PrfAssignmentId rather than by name matching: a null id
            // gives -1, and otherwise the id is converted to a long, so an id of 42 yields 42.
            AutoMapper.Mapper.CreateMap<PatientFlagsEditViewModel, PrfAssignment>().ForMember(
                m => m.FlagName, m => m.MapFrom(
                    s => s.PrfAssignmentId!= null ? Convert.ToInt64(s.PrfAssignmentId) : -1));
            AutoMapper.Mapper.CreateMap<PrfAssignment, PrfAssignmentDto>().ForMember(
                m => m.FlagNameId, m => m.MapFrom(s => s.FlagNameNationalFlag != null ? s.FlagNameNationalFlag.ID : -1));
            // Only the ID is carried back, in a new NationalFlag whose other members keep their
            // defaults; a DTO that got -1 from the map above therefore comes back with a flag
            // whose ID is -1, not with no flag.
            AutoMapper.Mapper.CreateMap<PrfAssignmentDto, PrfAssignment>().ForMember(
                m => m.FlagNameNationalFlag, m => m.MapFrom(s => new NationalFlag() { ID = s.FlagNameId }));
            // There is no null check here, and Convert.ToInt64 returns 0 for null, so a missing id
            // gives FlagNameId 0 rather than the -1 used above.
            AutoMapper.Mapper.CreateMap<PatientFlagsEditViewModel, PrfAssignmentDto>().ForMember(
                m => m.FlagNameId, m => m.MapFrom(s => Convert.ToInt64(s.PrfAssignmentId)));
            AutoMapper.Mapper.CreateMap<PrfAssignmentDto, PatientFlagsEditViewModel>().ForMember(
                m => m.FlagType, m => m.MapFrom(s => ModuleSettings.GetFlagTypeDescription((short)s.FlagType)));



            // LastName is taken from BirthName, BirthDateTime gets only the DateTime part of the
            // source value, and BirthTime gets the value whole.
            AutoMapper.Mapper.CreateMap<Person, BasicPatientInfoViewModel>()
                .ForMember(dto =>  dto.ID, m => m.MapFrom(s => s.ID))
                .ForMember(dto =>  dto.FirstName, m => m.MapFrom(s => s.FirstName))
                .ForMember(dto =>  dto.MiddleName, m => m.MapFrom(s => s.MiddleName))
                .ForMember(dto =>  dto.LastName, m => m.MapFrom(s => s.BirthName))
                .ForMember(dto =>  dto.Suffix, m => m.MapFrom(s => s.Suffix))
                .ForMember(dto => dto.BirthDateTime, m => m.MapFrom(s => s.BirthDateTime.DateTime))
                .ForMember(dto => dto.BirthTime, m => m.MapFrom(s => s.BirthDateTime))
                .ForMember(dto =>  dto.Male, m => m.MapFrom(s => s.Male))
                .ForMember(dto =>  dto.BirthPlace, m => m.MapFrom(s => s.BirthPlace))
                .ForMember(dto =>  dto.PatientSSN, m => m.MapFrom(s => s.SSN));
            AutoMapper.Mapper.CreateMap<Person, BasicPatientInfoViewModel>().ReverseMap();

            AutoMapper.Mapper.CreateMap<PrfAssignment, FlagHistoryViewModel>();
           
        }

        #endregion
    }
}
