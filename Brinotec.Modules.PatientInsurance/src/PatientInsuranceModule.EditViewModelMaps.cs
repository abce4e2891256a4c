/*
 * Registers the AutoMapper maps that the patient insurance screens use to move data between edit
 * view models and stored models, and runs when the module loads. Every map goes on AutoMapper's
 * static Mapper, which the whole client shares, so none of them exist until Initialize has run.
 * Most maps are ForMember chains that rename members, guard against null or fill in defaults. The
 * rest are ConvertUsing lambdas that reduce a model to a string, an ID or a small stub object.
 * Those lambdas return null, or 0 for a long, when the source or a needed part is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using FluentDateTime;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Shared;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientProfile.Shared.Enums;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;

namespace Brinotec.Modules.PatientInsurance
{
    /// <summary>
    /// Prism's MEF module catalog finds the module through this export and calls Initialize when
    /// the module loads.
    /// </summary>
    [ModuleExport(typeof(PatientInsuranceModule))]
    public class PatientInsuranceModule : IModule
    {
        #region IModule Members

        /// <summary>
        /// The maps are registered on AutoMapper's static Mapper, so they become part of the
        /// configuration shared by the whole client once this module loads. Mapping these types
        /// before then has no maps to use.
        /// </summary>
        public void Initialize()
        {

            // The stored Medicare record takes its ID from PatientInsuranceId, not from the view
            // model's own ID.
            AutoMapper.Mapper.CreateMap<MedicareEditViewModel, Medicare>()
                .ForMember(d => d.ID, opt => opt.MapFrom(src => src.PatientInsuranceId))
                .ForMember(d => d.ID, opt => opt.MapFrom(src => src.PatientInsuranceId));

            // When one Medicare edit model is copied onto another, PatientInsuranceId is named
            // explicitly. AutoMapper's name matching copies every other member that has the same
            // name on both sides.
            AutoMapper.Mapper.CreateMap<MedicareEditViewModel, MedicareEditViewModel>()
                .ForMember(d => d.PatientInsuranceId, opt => opt.MapFrom(src => src.PatientInsuranceId));

            // Only Sex is named explicitly. The other eligibility members are copied by matching
            // names, so if a member is renamed on one side, its destination keeps its default
            // value and nothing fails while mapping.
            AutoMapper.Mapper.CreateMap<MedicareEligibilityViewModel, MedicareEligibility>()
                .ForMember(d => d.Sex, opt => opt.MapFrom(src => src.Sex));

            // This chain configures the same Medicare self map and sets MedicareEligibility.
            // Ignore is followed by MapFrom on the same member, and AutoMapper keeps the later
            // option. The destination therefore gets a newly constructed
            // MedicareEligibilityViewModel built from the source's eligibility, or null when the
            // source has none. Because it is built with new, the destination's eligibility object
            // is never the same instance as the source's.
            AutoMapper.Mapper.CreateMap<MedicareEditViewModel, MedicareEditViewModel>()
                .ForMember(d => d.MedicareEligibility, opt => opt.Ignore())
                .ForMember(d => d.MedicareEligibility, opt => opt.MapFrom(src => src.MedicareEligibility == null ? null : new MedicareEligibilityViewModel(src.MedicareEligibility)));

            // A null eligibility gives null. The text form is produced only when the state, sex
            // and new SSN each resolve to a non-null entry in their Localizer tables. If any
            // lookup misses, the result is null rather than a partial string.
            AutoMapper.Mapper.CreateMap<MedicareEligibility, string>().ConvertUsing(items => items == null
                ? null
                : Localizer.States[items.State] == null ? null : Localizer.Genders[items.Sex] == null
                ? null : Localizer.Ssns[items.NewSsn] == null ? null : items.ToString());

            // A null view model and an ID of 0 both come out as 0, so callers cannot tell "no
            // eligibility" from "unsaved eligibility".
            AutoMapper.Mapper.CreateMap<MedicareEligibilityViewModel, long>().ConvertUsing(items => items == null
                ? 0 : items.ID == 0 ? 0 : items.ID);

            // Only an edit model with a non-zero ID turns into a Medicare stub, and that stub
            // carries nothing but the ID. A null model or an unsaved one (ID 0) gives null, so no
            // new Medicare row is implied.
            AutoMapper.Mapper.CreateMap<MedicareEditViewModel, Medicare>().ConvertUsing(items => items == null
                ? null : items.Equals(null) ? null : items.ID == 0 ? null : new Medicare { ID = items.ID });


            // The railroad record takes its ID from PatientInsuranceId, the same way the Medicare
            // record does.
            AutoMapper.Mapper.CreateMap<RailRoadEditViewModel, RailroadRetirementInsurance>()
            .ForMember(d => d.ID, opt => opt.MapFrom(src => src.PatientInsuranceId))
            .ForMember(d => d.ID, opt => opt.MapFrom(src => src.PatientInsuranceId));

            // Mapper here is the same static AutoMapper.Mapper that the other lines reach through
            // the full name. Copying a railroad edit model onto another keeps PatientInsuranceId,
            // and matching names carry the remaining members.
            Mapper.CreateMap<RailRoadEditViewModel, RailRoadEditViewModel>()
                .ForMember(d => d.PatientInsuranceId, opt => opt.MapFrom(src => src.PatientInsuranceId));

            // As with Medicare eligibility, only Sex is named explicitly. The other railroad
            // eligibility members depend on matching names on both sides.
            AutoMapper.Mapper.CreateMap<RailroadEligibilityViewModel, RailroadEligibility>()
                .ForMember(d => d.Sex, opt => opt.MapFrom(src => src.Sex));

            // This chain sets RailroadEligibility on the railroad self map. The later MapFrom
            // replaces the Ignore, so the destination gets a new RailroadEligibilityViewModel
            // built from the source's eligibility, or null when the source has none.
            AutoMapper.Mapper.CreateMap<RailRoadEditViewModel, RailRoadEditViewModel>()
            .ForMember(d => d.RailroadEligibility, opt => opt.Ignore())
            .ForMember(d => d.RailroadEligibility, opt => opt.MapFrom(src => src.RailroadEligibility == null ? null : new RailroadEligibilityViewModel(src.RailroadEligibility)));

            // Sex is resolved through the Localizer gender table, so a code with no table entry
            // comes out as null rather than raising an error here.
            AutoMapper.Mapper.CreateMap<RailroadEligibility, Sex>().ConvertUsing(items => items == null ? null : items.Sex == null ? null : Localizer.Genders[items.Sex]);

            // The railroad text form requires a non-null Localizer entry for the tier benefits,
            // the status and the sex, and also a non-null Sex on the record. Any miss gives null.
            AutoMapper.Mapper.CreateMap<RailroadEligibility, string>().ConvertUsing(items => items == null
                ? null
                : Localizer.Benefits[items.TierBenefits] == null ? null : Localizer.Statuses[items.Status]
                == null ? null : items.Sex == null ? null : Localizer.Genders[items.Sex] == null
                    ? null : items.ToString());

            // A null view model and an unsaved one both come out as 0. Any other ID passes through
            // unchanged, so an ID of 17 gives 17.
            AutoMapper.Mapper.CreateMap<RailroadEligibilityViewModel, long>().ConvertUsing(items => items == null
                ? 0 : items.ID == 0 ? 0 : items.ID);

            // As with Medicare, a railroad record is produced only for a non-zero ID, and only the
            // ID is set on it.
            AutoMapper.Mapper.CreateMap<RailRoadEditViewModel, RailroadRetirementInsurance>().ConvertUsing(items => items == null
                ? null : items.ID == 0 ? null : new RailroadRetirementInsurance { ID = items.ID });

            // Flattens the MSP short survey view model into an MspSurvey whose ID comes from
            // PatientInsuranceId. GuarantorPerson is the Subscriber only when
            // IsSameSubscriberIndicator is exactly true. False and null both pick Guarantor. Each
            // address group is read from its nested object. When that object is null, all of the
            // group's fields become null instead of throwing. Only the patient address carries a
            // phone.
            AutoMapper.Mapper.CreateMap<MspShortSurveyViewModel, MspSurvey>()
                .ForMember(d => d.ID, opt => opt.MapFrom(src => src.PatientInsuranceId))
                .ForMember(d => d.GuarantorPerson, opt => opt.MapFrom(src => src.IsSameSubscriberIndicator == true ? src.Subscriber : src.Guarantor))
                .ForMember(d => d.CurrentEmployerAddress1, opt => opt.MapFrom(src => src.NumberOfMembersInfoCurrentEmployer != null ? src.NumberOfMembersInfoCurrentEmployer.Address1 : null))
                .ForMember(d => d.CurrentEmployerAddress2, opt => opt.MapFrom(src => src.NumberOfMembersInfoCurrentEmployer != null ? src.NumberOfMembersInfoCurrentEmployer.Address2 : null))
                .ForMember(d => d.CurrentEmployerCity, opt => opt.MapFrom(src => src.NumberOfMembersInfoCurrentEmployer != null ? src.NumberOfMembersInfoCurrentEmployer.City : null))
                .ForMember(d => d.CurrentEmployerState, opt => opt.MapFrom(src => src.NumberOfMembersInfoCurrentEmployer != null ? src.NumberOfMembersInfoCurrentEmployer.State : null))
                .ForMember(d => d.CurrentEmployerZipCode, opt => opt.MapFrom(src => src.NumberOfMembersInfoCurrentEmployer != null ? src.NumberOfMembersInfoCurrentEmployer.ZipCode : null))
                .ForMember(d => d.PreviousEmployerAddress1, opt => opt.MapFrom(src => src.NumberOfMembersInfoPreviousEmployer != null ? src.NumberOfMembersInfoPreviousEmployer.Address1 : null))
                .ForMember(d => d.PreviousEmployerAddress2, opt => opt.MapFrom(src => src.NumberOfMembersInfoPreviousEmployer != null ? src.NumberOfMembersInfoPreviousEmployer.Address2 : null))
                .ForMember(d => d.PreviousEmployerCity, opt => opt.MapFrom(src => src.NumberOfMembersInfoPreviousEmployer != null ? src.NumberOfMembersInfoPreviousEmployer.City : null))
                .ForMember(d => d.PreviousEmployerState, opt => opt.MapFrom(src => src.NumberOfMembersInfoPreviousEmployer != null ? src.NumberOfMembersInfoPreviousEmployer.State : null))
                .ForMember(d => d.PreviousEmployerZipCode, opt => opt.MapFrom(src => src.NumberOfMembersInfoPreviousEmployer != null ? src.NumberOfMembersInfoPreviousEmployer.ZipCode : null))
                .ForMember(d => d.SpousalEmployerAddress1, opt => opt.MapFrom(src => src.NumberOfMembersInfoSpousal != null ? src.NumberOfMembersInfoSpousal.Address1 : null))
                .ForMember(d => d.SpousalEmployerAddress2, opt => opt.MapFrom(src => src.NumberOfMembersInfoSpousal != null ? src.NumberOfMembersInfoSpousal.Address2 : null))
                .ForMember(d => d.SpousalEmployerCity, opt => opt.MapFrom(src => src.NumberOfMembersInfoSpousal != null ? src.NumberOfMembersInfoSpousal.City : null))
                .ForMember(d => d.SpousalEmployerState, opt => opt.MapFrom(src => src.NumberOfMembersInfoSpousal != null ? src.NumberOfMembersInfoSpousal.State : null))
                .ForMember(d => d.SpousalEmployerZipCode, opt => opt.MapFrom(src => src.NumberOfMembersInfoSpousal != null ? src.NumberOfMembersInfoSpousal.ZipCode : null))
                .ForMember(d => d.PatientAddress1, opt => opt.MapFrom(src => src.Address != null ? src.Address.Address1 : null))
                .ForMember(d => d.PatientAddress2, opt => opt.MapFrom(src => src.Address != null ? src.Address.Address2 : null))
                .ForMember(d => d.PatientCity, opt => opt.MapFrom(src => src.Address != null ? src.Address.City : null))
                .ForMember(d => d.PatientState, opt => opt.MapFrom(src => src.Address != null ? src.Address.State : null))
                .ForMember(d => d.PatientZipCode, opt => opt.MapFrom(src => src.Address != null ? src.Address.ZipCode : null))
                .ForMember(d => d.PatientPhone, opt => opt.MapFrom(src => src.Address != null ? src.Address.Phone : null));

            // Returns the GuarantorPerson that the survey map stored, which is the subscriber or
            // the guarantor depending on the same-subscriber indicator. A null survey or a null
            // guarantor gives null. In every other case the person object is returned as it is.
            AutoMapper.Mapper.CreateMap<MspSurvey, Person>().ConvertUsing(items => items == null
                ? null : items.GuarantorPerson == null ? null : items.GuarantorPerson);

            // This joins the five address parts with single spaces. C# concatenation turns a null
            // part into an empty string, so the result is never null for a non-null survey. For
            // example, "12 Main St", null, "Springfield", "IL" and "62701" give "12 Main St
            // Springfield IL 62701", with a double space where the empty part was.
            AutoMapper.Mapper.CreateMap<MspSurvey, string>().ConvertUsing(items => items == null
                ? null : items.CurrentEmployerAddress1 + " " + items.CurrentEmployerAddress2 + " " + items.CurrentEmployerCity
                + " " + items.CurrentEmployerState + " " + items.CurrentEmployerZipCode);

            // Joins the previous employer's five address parts with single spaces, following the
            // same rules as the current-employer form. A non-null survey never gives null, and an
            // empty part leaves two spaces next to each other.
            AutoMapper.Mapper.CreateMap<MspSurvey, string>().ConvertUsing(items => items == null
                ? null : items.PreviousEmployerAddress1 + " " + items.PreviousEmployerAddress2 + " " + items.PreviousEmployerCity
                + " " + items.PreviousEmployerState + " " + items.PreviousEmployerZipCode);

            // Builds the spousal employer's address in the same five-part, space-joined form. If
            // all five parts are null, the result is a string of four spaces.
            AutoMapper.Mapper.CreateMap<MspSurvey, string>().ConvertUsing(items => items == null
                ? null : items.SpousalEmployerAddress1 + " " + items.SpousalEmployerAddress2 + " " + items.SpousalEmployerCity
                + " " + items.SpousalEmployerState + " " + items.SpousalEmployerZipCode);

            // The patient form adds the phone as a sixth part. All parts empty gives five spaces
            // rather than null or an empty string.
            AutoMapper.Mapper.CreateMap<MspSurvey, string>().ConvertUsing(items => items == null
                ? null : items.PatientAddress1 + " " + items.PatientAddress2 + " " + items.PatientCity
                + " " + items.PatientState + " " + items.PatientZipCode + " " + items.PatientPhone);

            // Configures a self map for the MSP short survey view model, naming each member twice.
            // For a repeated ForMember on one member, AutoMapper keeps the later MapFrom, so the
            // second block decides the result. Null indicators become false, dates equal to
            // DateTime.MinValue become null, and the license, passport, sex, Solid members,
            // payment amount, Guarantor, Subscriber and Address pass through the MapFrom
            // unchanged. For example, a null IsSameSubscriberIndicator comes out as false, and the
            // later MspSurvey map then picks Guarantor.
            AutoMapper.Mapper.CreateMap<MspShortSurveyViewModel, MspShortSurveyViewModel>()
                .ForMember(d => d.PatientInsuranceId, opt => opt.MapFrom(src => src.PatientInsuranceId))
                .ForMember(d => d.IsCurrentEmployedIndicator, opt => opt.MapFrom(src => src.IsCurrentEmployedIndicator))
                .ForMember(d => d.IsPreviousEmployedIndicator, opt => opt.MapFrom(src => src.IsPreviousEmployedIndicator))
                .ForMember(d => d.IsSpouseEmployedIndicator, opt => opt.MapFrom(src => src.IsSpouseEmployedIndicator))
                .ForMember(d => d.IsSameSubscriberIndicator, opt => opt.MapFrom(src => src.IsSameSubscriberIndicator))
                .ForMember(d => d.NumberOfMembersInfoCurrentEmploymentClosedDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoCurrentEmploymentClosedDate))
                .ForMember(d => d.NumberOfMembersInfoCurrentEmploymentEffectiveDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoCurrentEmploymentEffectiveDate))
                .ForMember(d => d.NumberOfMembersInfoCurrentEmploymentTerminationDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoCurrentEmploymentTerminationDate))
                .ForMember(d => d.NumberOfMembersInfoPreviousEmploymentClosedDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoPreviousEmploymentClosedDate))
                .ForMember(d => d.NumberOfMembersInfoPreviousEmploymentEffectiveDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoPreviousEmploymentEffectiveDate))
                .ForMember(d => d.NumberOfMembersInfoPreviousEmploymentTerminationDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoPreviousEmploymentTerminationDate))
                .ForMember(d => d.NumberOfMembersInfoSpousalEmploymentClosedDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoSpousalEmploymentClosedDate))
                .ForMember(d => d.NumberOfMembersInfoSpousalEmploymentEffectiveDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoSpousalEmploymentEffectiveDate))
                .ForMember(d => d.NumberOfMembersInfoSpousalEmploymentTerminationDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoSpousalEmploymentTerminationDate))
                .ForMember(d => d.DemographicInfoDriverLicenseNumber, opt => opt.MapFrom(src => src.DemographicInfoDriverLicenseNumber))
                .ForMember(d => d.DemographicInfoPassportNumber, opt => opt.MapFrom(src => src.DemographicInfoPassportNumber))
                .ForMember(d => d.DemographicInfoSex, opt => opt.MapFrom(src => src.DemographicInfoSex))
                .ForMember(d => d.AccidentInjuryInfoSourceOfLiability, opt => opt.MapFrom(src => src.AccidentInjuryInfoSourceOfLiability))
                .ForMember(d => d.AccidentInjuryInfoSourceOfLiabilitySolid, opt => opt.MapFrom(src => src.AccidentInjuryInfoSourceOfLiabilitySolid))
                .ForMember(d => d.AccidentInjuryInfoIndicator, opt => opt.MapFrom(src => src.AccidentInjuryInfoIndicator))
                .ForMember(d => d.AccidentInjuryInfoVictimOfCrime, opt => opt.MapFrom(src => src.AccidentInjuryInfoVictimOfCrime))
                .ForMember(d => d.AccidentInjuryInfoVictimOfCrimeSolid, opt => opt.MapFrom(src => src.AccidentInjuryInfoVictimOfCrimeSolid))
                .ForMember(d => d.AccidentInjuryInfoOtherInsuranceCoverage, opt => opt.MapFrom(src => src.AccidentInjuryInfoOtherInsuranceCoverage))
                .ForMember(d => d.AccidentInjuryInfoOtherInsuranceCoverageSolid, opt => opt.MapFrom(src => src.AccidentInjuryInfoOtherInsuranceCoverageSolid))
                .ForMember(d => d.AccidentInjuryInfoInjuryDate, opt => opt.MapFrom(src => src.AccidentInjuryInfoInjuryDate))
                .ForMember(d => d.AccidentInjuryLitigationDate, opt => opt.MapFrom(src => src.AccidentInjuryLitigationDate))
                .ForMember(d => d.MilitaryInjuryIndicatorIndicator, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorIndicator))
                .ForMember(d => d.MilitaryInjuryIndicatorEmploymentRelated, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorEmploymentRelated))
                .ForMember(d => d.MilitaryInjuryIndicatorSettled, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorSettled))
                .ForMember(d => d.MilitaryInjuryIndicatorInjuryDuringDutyDate, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorInjuryDuringDutyDate))
                .ForMember(d => d.MilitaryInjuryIndicatorHadPaymentDate, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorHadPaymentDate))
                .ForMember(d => d.MilitaryInjuryIndicatorMedicalPaymentAmountSolid, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorMedicalPaymentAmountSolid))
                .ForMember(d => d.MilitaryInjuryIndicatorMedicalPaymentAmount, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorMedicalPaymentAmount))
                .ForMember(d => d.Guarantor, opt => opt.MapFrom(src => src.Guarantor))
                .ForMember(d => d.Subscriber, opt => opt.MapFrom(src => src.Subscriber))
                .ForMember(d => d.Address, opt => opt.MapFrom(src => src.Address))
                .ForMember(d => d.IsCurrentEmployedIndicator, opt => opt.MapFrom(src => src.IsCurrentEmployedIndicator == null ? false : (bool)src.IsCurrentEmployedIndicator))
                .ForMember(d => d.IsPreviousEmployedIndicator, opt => opt.MapFrom(src => src.IsPreviousEmployedIndicator == null ? false : (bool)src.IsPreviousEmployedIndicator))
                .ForMember(d => d.IsSpouseEmployedIndicator, opt => opt.MapFrom(src => src.IsSpouseEmployedIndicator == null ? false : (bool)src.IsSpouseEmployedIndicator))
                .ForMember(d => d.IsSameSubscriberIndicator, opt => opt.MapFrom(src => src.IsSameSubscriberIndicator == null ? false : (bool)src.IsSameSubscriberIndicator))
                .ForMember(d => d.NumberOfMembersInfoCurrentEmploymentClosedDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoCurrentEmploymentClosedDate == DateTime.MinValue ? null : src.NumberOfMembersInfoCurrentEmploymentClosedDate))
                .ForMember(d => d.NumberOfMembersInfoCurrentEmploymentEffectiveDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoCurrentEmploymentEffectiveDate == DateTime.MinValue ? null : src.NumberOfMembersInfoCurrentEmploymentEffectiveDate))
                .ForMember(d => d.NumberOfMembersInfoCurrentEmploymentTerminationDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoCurrentEmploymentTerminationDate == DateTime.MinValue ? null : src.NumberOfMembersInfoCurrentEmploymentTerminationDate))
                .ForMember(d => d.NumberOfMembersInfoPreviousEmploymentClosedDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoPreviousEmploymentClosedDate == DateTime.MinValue ? null : src.NumberOfMembersInfoPreviousEmploymentClosedDate))
                .ForMember(d => d.NumberOfMembersInfoPreviousEmploymentEffectiveDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoPreviousEmploymentEffectiveDate == DateTime.MinValue ? null : src.NumberOfMembersInfoPreviousEmploymentEffectiveDate))
                .ForMember(d => d.NumberOfMembersInfoPreviousEmploymentTerminationDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoPreviousEmploymentTerminationDate == DateTime.MinValue ? null : src.NumberOfMembersInfoPreviousEmploymentTerminationDate))
                .ForMember(d => d.NumberOfMembersInfoSpousalEmploymentClosedDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoSpousalEmploymentClosedDate == DateTime.MinValue ? null : src.NumberOfMembersInfoSpousalEmploymentClosedDate))
                .ForMember(d => d.NumberOfMembersInfoSpousalEmploymentEffectiveDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoSpousalEmploymentEffectiveDate == DateTime.MinValue ? null : src.NumberOfMembersInfoSpousalEmploymentEffectiveDate))
                .ForMember(d => d.NumberOfMembersInfoSpousalEmploymentTerminationDate, opt => opt.MapFrom(src => src.NumberOfMembersInfoSpousalEmploymentTerminationDate == DateTime.MinValue ? null : src.NumberOfMembersInfoSpousalEmploymentTerminationDate))
                .ForMember(d => d.DemographicInfoDriverLicenseNumber, opt => opt.MapFrom(src => src.DemographicInfoDriverLicenseNumber))
                .ForMember(d => d.DemographicInfoPassportNumber, opt => opt.MapFrom(src => src.DemographicInfoPassportNumber))
                .ForMember(d => d.DemographicInfoSex, opt => opt.MapFrom(src => src.DemographicInfoSex))
                .ForMember(d => d.AccidentInjuryInfoSourceOfLiability, opt => opt.MapFrom(src => src.AccidentInjuryInfoSourceOfLiability == null ? false : (bool)src.AccidentInjuryInfoSourceOfLiability))
                .ForMember(d => d.AccidentInjuryInfoSourceOfLiabilitySolid, opt => opt.MapFrom(src => src.AccidentInjuryInfoSourceOfLiabilitySolid))
                .ForMember(d => d.AccidentInjuryInfoIndicator, opt => opt.MapFrom(src => src.AccidentInjuryInfoIndicator == null ? false : (bool)src.AccidentInjuryInfoIndicator))
                .ForMember(d => d.AccidentInjuryInfoVictimOfCrime, opt => opt.MapFrom(src => src.AccidentInjuryInfoVictimOfCrime == null ? false : (bool)src.AccidentInjuryInfoVictimOfCrime))
                .ForMember(d => d.AccidentInjuryInfoVictimOfCrimeSolid, opt => opt.MapFrom(src => src.AccidentInjuryInfoVictimOfCrimeSolid))
                .ForMember(d => d.AccidentInjuryInfoOtherInsuranceCoverage, opt => opt.MapFrom(src => src.AccidentInjuryInfoOtherInsuranceCoverage == null ? false : (bool)src.AccidentInjuryInfoOtherInsuranceCoverage))
                .ForMember(d => d.AccidentInjuryInfoOtherInsuranceCoverageSolid, opt => opt.MapFrom(src => src.AccidentInjuryInfoOtherInsuranceCoverageSolid))
                .ForMember(d => d.AccidentInjuryInfoInjuryDate, opt => opt.MapFrom(src => src.AccidentInjuryInfoInjuryDate == DateTime.MinValue ? null : src.AccidentInjuryInfoInjuryDate))
                .ForMember(d => d.AccidentInjuryLitigationDate, opt => opt.MapFrom(src => src.AccidentInjuryLitigationDate == DateTime.MinValue ? null : src.AccidentInjuryLitigationDate))
                .ForMember(d => d.MilitaryInjuryIndicatorIndicator, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorIndicator == null ? false : (bool)src.MilitaryInjuryIndicatorIndicator))
                .ForMember(d => d.MilitaryInjuryIndicatorEmploymentRelated, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorEmploymentRelated == null ? false : (bool)src.MilitaryInjuryIndicatorEmploymentRelated))
                .ForMember(d => d.MilitaryInjuryIndicatorSettled, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorSettled == null ? false : (bool)src.MilitaryInjuryIndicatorSettled))
                .ForMember(d => d.MilitaryInjuryIndicatorInjuryDuringDutyDate, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorInjuryDuringDutyDate == DateTime.MinValue ? null : src.MilitaryInjuryIndicatorInjuryDuringDutyDate))
                .ForMember(d => d.MilitaryInjuryIndicatorHadPaymentDate, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorHadPaymentDate == DateTime.MinValue ? null : src.MilitaryInjuryIndicatorHadPaymentDate))
                .ForMember(d => d.MilitaryInjuryIndicatorMedicalPaymentAmountSolid, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorMedicalPaymentAmountSolid))
                .ForMember(d => d.MilitaryInjuryIndicatorMedicalPaymentAmount, opt => opt.MapFrom(src => src.MilitaryInjuryIndicatorMedicalPaymentAmount))
                .ForMember(d => d.Guarantor, opt => opt.MapFrom(src => src.Guarantor))
                .ForMember(d => d.Subscriber, opt => opt.MapFrom(src => src.Subscriber))
                .ForMember(d => d.Address, opt => opt.MapFrom(src => src.Address));

            // Maps the questionnaire view model to the stored survey, naming each member twice.
            // The second block takes effect. Null indicators become false. CoverageEffectiveDate,
            // AccidentDate, BenefitStartEffectiveDate and both benefit end dates turn
            // DateTime.MinValue into null. DateTaken and MedicareEffectiveDate are copied
            // unchanged, so a MinValue in either of them is kept. Employer group sizes, claim
            // numbers and guarantor contact fields also pass straight through.
            AutoMapper.Mapper.CreateMap<MspQuestionaireViewModel, MedicareSecondaryPayerSurvey>()
                .ForMember(d => d.InformationProvider, opt => opt.MapFrom(src => src.InformationProvider))
                .ForMember(d => d.DateTaken, opt => opt.MapFrom(src => src.DateTaken))
                .ForMember(d => d.IsPatientEmployedCurrentlyIndicator, opt => opt.MapFrom(src => src.IsPatientEmployedCurrentlyIndicator))
                .ForMember(d => d.HaveOtherHealthCoverageIndicator, opt => opt.MapFrom(src => src.HaveOtherHealthCoverageIndicator))
                .ForMember(d => d.CoverageEffectiveDate, opt => opt.MapFrom(src => src.CoverageEffectiveDate))
                .ForMember(d => d.IsMedicareCoveredIndicator, opt => opt.MapFrom(src => src.IsMedicareCoveredIndicator))
                .ForMember(d => d.MedicareClaimNo, opt => opt.MapFrom(src => src.MedicareClaimNo))
                .ForMember(d => d.IsWorkersCompensationCoverageIndicator, opt => opt.MapFrom(src => src.IsWorkersCompensationCoverageIndicator))
                .ForMember(d => d.IsRetiredLifeTimeReserveIndicator, opt => opt.MapFrom(src => src.IsRetiredLifeTimeReserveIndicator))
                .ForMember(d => d.IsSpouseConsentReceivedIndicator, opt => opt.MapFrom(src => src.IsSpouseConsentReceivedIndicator))
                .ForMember(d => d.IsAccidentIllnessCondition, opt => opt.MapFrom(src => src.IsAccidentIllnessCondition))
                .ForMember(d => d.AccidentDate, opt => opt.MapFrom(src => src.AccidentDate))
                .ForMember(d => d.IsMedicareClaimFiledIndicator, opt => opt.MapFrom(src => src.IsMedicareClaimFiledIndicator))
                .ForMember(d => d.DontKnowReasonForClaimDenial, opt => opt.MapFrom(src => src.DontKnowReasonForClaimDenial))
                .ForMember(d => d.EmployerGroup, opt => opt.MapFrom(src => src.EmployerGroup))
                .ForMember(d => d.EmployerGroupSize, opt => opt.MapFrom(src => src.EmployerGroupSize))
                .ForMember(d => d.TotalEmployeesAtYourCompany, opt => opt.MapFrom(src => src.TotalEmployeesAtYourCompany))
                .ForMember(d => d.DoesEmployerHaveTenOrMore, opt => opt.MapFrom(src => src.DoesEmployerHaveTenOrMore))
                .ForMember(d => d.MedicareEffectiveDate, opt => opt.MapFrom(src => src.MedicareEffectiveDate))
                .ForMember(d => d.BenefitStartEffectiveDate, opt => opt.MapFrom(src => src.BenefitStartEffectiveDate))
                .ForMember(d => d.BenefitEndDateAgedOnlyCoverage, opt => opt.MapFrom(src => src.BenefitEndDateAgedOnlyCoverage))
                .ForMember(d => d.BenefitEndDateESRD, opt => opt.MapFrom(src => src.BenefitEndDateESRD))
                .ForMember(d => d.GuarantorAddress1, opt => opt.MapFrom(src => src.GuarantorAddress1))
                .ForMember(d => d.GuarantorAddress2, opt => opt.MapFrom(src => src.GuarantorAddress2))
                .ForMember(d => d.GuarantorCity, opt => opt.MapFrom(src => src.GuarantorCity))
                .ForMember(d => d.GuarantorState, opt => opt.MapFrom(src => src.GuarantorState))
                .ForMember(d => d.GuarantorZipCode, opt => opt.MapFrom(src => src.GuarantorZipCode))
                .ForMember(d => d.GuarantorPhone, opt => opt.MapFrom(src => src.GuarantorPhone))
                .ForMember(d => d.PayerRepresentativeName, opt => opt.MapFrom(src => src.PayerRepresentativeName))
                .ForMember(d => d.RepresentativeWorkPhone, opt => opt.MapFrom(src => src.RepresentativeWorkPhone))
                .ForMember(d => d.InformationProvider, opt => opt.MapFrom(src => src.InformationProvider))
                .ForMember(d => d.DateTaken, opt => opt.MapFrom(src => src.DateTaken))
                .ForMember(d => d.IsPatientEmployedCurrentlyIndicator, opt => opt.MapFrom(src => src.IsPatientEmployedCurrentlyIndicator == null ? false : (bool)src.IsPatientEmployedCurrentlyIndicator))
                .ForMember(d => d.HaveOtherHealthCoverageIndicator, opt => opt.MapFrom(src => src.HaveOtherHealthCoverageIndicator == null ? false : (bool)src.HaveOtherHealthCoverageIndicator))
                .ForMember(d => d.CoverageEffectiveDate, opt => opt.MapFrom(src => src.CoverageEffectiveDate == DateTime.MinValue ? null : src.CoverageEffectiveDate))
                .ForMember(d => d.IsMedicareCoveredIndicator, opt => opt.MapFrom(src => src.IsMedicareCoveredIndicator == null ? false : (bool)src.IsMedicareCoveredIndicator))
                .ForMember(d => d.MedicareClaimNo, opt => opt.MapFrom(src => src.MedicareClaimNo))
                .ForMember(d => d.IsWorkersCompensationCoverageIndicator, opt => opt.MapFrom(src => src.IsWorkersCompensationCoverageIndicator == null ? false : (bool)src.IsWorkersCompensationCoverageIndicator))
                .ForMember(d => d.IsRetiredLifeTimeReserveIndicator, opt => opt.MapFrom(src => src.IsRetiredLifeTimeReserveIndicator == null ? false : (bool)src.IsRetiredLifeTimeReserveIndicator))
                .ForMember(d => d.IsSpouseConsentReceivedIndicator, opt => opt.MapFrom(src => src.IsSpouseConsentReceivedIndicator == null ? false : (bool)src.IsSpouseConsentReceivedIndicator))
                .ForMember(d => d.IsAccidentIllnessCondition, opt => opt.MapFrom(src => src.IsAccidentIllnessCondition == null ? false : (bool)src.IsAccidentIllnessCondition))
                .ForMember(d => d.AccidentDate, opt => opt.MapFrom(src => src.AccidentDate == DateTime.MinValue ? null : src.AccidentDate))
                .ForMember(d => d.IsMedicareClaimFiledIndicator, opt => opt.MapFrom(src => src.IsMedicareClaimFiledIndicator == null ? false : (bool) src.IsMedicareClaimFiledIndicator))
                .ForMember(d => d.DontKnowReasonForClaimDenial, opt => opt.MapFrom(src => src.DontKnowReasonForClaimDenial))
                .ForMember(d => d.EmployerGroup, opt => opt.MapFrom(src => src.EmployerGroup))
                .ForMember(d => d.EmployerGroupSize, opt => opt.MapFrom(src => src.EmployerGroupSize))
                .ForMember(d => d.TotalEmployeesAtYourCompany, opt => opt.MapFrom(src => src.TotalEmployeesAtYourCompany))
                .ForMember(d => d.DoesEmployerHaveTenOrMore, opt => opt.MapFrom(src => src.DoesEmployerHaveTenOrMore))
                .ForMember(d => d.MedicareEffectiveDate, opt => opt.MapFrom(src => src.MedicareEffectiveDate))
                .ForMember(d => d.BenefitStartEffectiveDate, opt => opt.MapFrom(src => src.BenefitStartEffectiveDate == DateTime.MinValue ? null : src.BenefitStartEffectiveDate))
                .ForMember(d => d.BenefitEndDateAgedOnlyCoverage, opt => opt.MapFrom(src => src.BenefitEndDateAgedOnlyCoverage == DateTime.MinValue ? null : src.BenefitEndDateAgedOnlyCoverage))
                .ForMember(d => d.BenefitEndDateESRD, opt => opt.MapFrom(src => src.BenefitEndDateESRD == DateTime.MinValue ? null : src.BenefitEndDateESRD))
                .ForMember(d => d.GuarantorAddress1, opt => opt.MapFrom(src => src.GuarantorAddress1))
                .ForMember(d => d.GuarantorAddress2, opt => opt.MapFrom(src => src.GuarantorAddress2))
                .ForMember(d => d.GuarantorCity, opt => opt.MapFrom(src => src.GuarantorCity))
                .ForMember(d => d.GuarantorState, opt => opt.MapFrom(src => src.GuarantorState))
                .ForMember(d => d.GuarantorZipCode, opt => opt.MapFrom(src => src.GuarantorZipCode))
                .ForMember(d => d.GuarantorPhone, opt => opt.MapFrom(src => src.GuarantorPhone))
                .ForMember(d => d.PayerRepresentativeName, opt => opt.MapFrom(src => src.PayerRepresentativeName))
                .ForMember(d => d.RepresentativeWorkPhone, opt => opt.MapFrom(src => src.RepresentativeWorkPhone));

            // A zero ID is treated like a missing record and gives null, so an unsaved eligibility
            // never carries a key of 0 into a nullable foreign key.
            AutoMapper.Mapper.CreateMap<MedicaidEligible, long?>().ConvertUsing(items => items == null
                ? null : items.ID == 0 ? null : items.ID);

            // A zero ID is cleared to null when an eligibility is copied onto itself, which keeps
            // a new record keyless until it is stored.
            AutoMapper.Mapper.CreateMap<MedicaidEligible, MedicaidEligible>()
                .ForMember(d => d.ID, opt => opt.MapFrom(src => src.ID == 0 ? (long?)null : src.ID));

            // This is the non-nullable counterpart of the map above. Null and 0 both give 0.
            AutoMapper.Mapper.CreateMap<MedicaidEligible, long>().ConvertUsing(items => items == null
                ? 0 : items.ID == 0 ? 0 : items.ID);

            // Loading a stored eligibility into a Medicaid edit model leaves MedicaidEligibility
            // untouched. A destination that already exists keeps its current value, and a new one
            // keeps the default. Other members are copied by matching names.
            AutoMapper.Mapper.CreateMap<MedicaidEligible, MedicaidEditViewModel>()
                .ForMember(d => d.MedicaidEligibility, opt => opt.Ignore());

            // The stored ID comes from the nested MedicaidEligibility's ID. When there is no
            // nested eligibility, the ID is null, so the record has no key. Both ForMember lines
            // use the same expression, and the other members depend on matching names.
            AutoMapper.Mapper.CreateMap<MedicaidEditViewModel, MedicaidEligible>()
                 .ForMember(d => d.ID, opt => opt.MapFrom(src => src.MedicaidEligibility == null ? (long?)null : src.MedicaidEligibility.ID))
                 .ForMember(d => d.ID, opt => opt.MapFrom(src => src.MedicaidEligibility == null ? (long?)null : src.MedicaidEligibility.ID));

            // Copying a Medicaid edit model onto another carries PatientInsuranceId and Medicaid
            // across explicitly. Matching names cover the rest.
            AutoMapper.Mapper.CreateMap<MedicaidEditViewModel, MedicaidEditViewModel>()
                .ForMember(d => d.PatientInsuranceId, opt => opt.MapFrom(src => src.PatientInsuranceId))
                .ForMember(d => d.Medicaid, opt => opt.MapFrom(src => src.Medicaid));

            // This produces the eligibility ID and suffix separated by one space. For example, ID
            // 42 and suffix "A" give "42 A". A null suffix leaves a trailing space, as in "42 ". A
            // null view model or a null eligibility gives null.
            AutoMapper.Mapper.CreateMap<MedicaidEditViewModel, string>().ConvertUsing(items => items == null
                ? null : items.MedicaidEligibility == null ? null : items.MedicaidEligibility.ID + " " + items.MedicaidEligibility.SuffixCode);

            #region PrivateInsuranceEditViewModel
            // Maps the private insurance edit model to the stored insurer link. PatientPolicy is
            // built by the view model's static MapPatientPolicy helper, and every other listed
            // member is read from the source member of the same name. A second chain for this same
            // pair, further down, sets PatientPolicy from src.PatientPolicy instead.
            AutoMapper.Mapper.CreateMap<PrivateInsuranceEditViewModel, PatientPrivateInsurer>()
                .ForMember(d => d.PatientPolicy, opt => opt.MapFrom(src => PrivateInsuranceEditViewModel.MapPatientPolicy(src)))
                .ForMember(d => d.PatientPrivateInsurerId, opt => opt.MapFrom(src => src.PatientPrivateInsurerId))
                .ForMember(d => d.PrivateInsurerId, opt => opt.MapFrom(src => src.PrivateInsurerId))
                .ForMember(d => d.EmailAddress, opt => opt.MapFrom(src => src.EmailAddress))
                .ForMember(d => d.PhoneNumber, opt => opt.MapFrom(src => src.PhoneNumber))
                .ForMember(d => d.VisitLimit, opt => opt.MapFrom(src => src.VisitLimit))
                .ForMember(d => d.FaxNumber, opt => opt.MapFrom(src => src.FaxNumber))
                .ForMember(d => d.MediganInsurerCode, opt => opt.MapFrom(src => src.MediganInsurerCode))
                .ForMember(d => d.CgisInsurerCode, opt => opt.MapFrom(src => src.CgisInsurerCode))
                .ForMember(d => d.PlanBenefitPackageId, opt => opt.MapFrom(src => src.PlanBenefitPackageId))
                .ForMember(d => d.EmployerGroupInsuranceId, opt => opt.MapFrom(src => src.EmployerGroupInsuranceId))
                .ForMember(d => d.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
                .ForMember(d => d.ChartCopyRequirementDescription, opt => opt.MapFrom(src => src.ChartCopyRequirementDescription));

             // Employed and PolicyHolder are built by static helpers on the view model. Several
             // names differ between the two sides. PolicyId comes from PolicyNumber, CoPayAmount
             // comes from CoPaymentAmount, and PatientPolicyId comes from PatientPolicyID, which
             // differs only in case. Renaming any of these needs this map updated.
             // EmployerEntityValidations is named only in this chain.
             AutoMapper.Mapper.CreateMap<PrivateInsuranceEditViewModel, PatientPolicy>()
                .ForMember(d => d.Employed, opt => opt.MapFrom(src => PrivateInsuranceEditViewModel.MapPatientPolicyEmployed(src)))
                .ForMember(d => d.EmployerEntityValidations, opt => opt.MapFrom(src => src.EmployerEntityValidations))
                .ForMember(d => d.EffectiveTo, opt => opt.MapFrom(src => src.EffectiveTo))
                .ForMember(d => d.GroupName, opt => opt.MapFrom(src => src.GroupName))
                .ForMember(d => d.PatientPolicyId, opt => opt.MapFrom(src => src.PatientPolicyID))
                .ForMember(d => d.PolicyHolder, opt => opt.MapFrom(src => PrivateInsuranceEditViewModel.MapPolicyHolder(src)))
                .ForMember(d => d.PolicyHolderId, opt => opt.MapFrom(src => src.PolicyHolderId))
                .ForMember(d => d.PolicyHolderType, opt => opt.MapFrom(src => src.PolicyHolderType))
                .ForMember(d => d.PolicyId, opt => opt.MapFrom(src => src.PolicyNumber))
                .ForMember(d => d.VisitTypeCode, opt => opt.MapFrom(src => src.VisitTypeCode))
                .ForMember(d => d.CoPayAmount, opt => opt.MapFrom(src => src.CoPaymentAmount));

             // This is the second chain for this pair. It takes PatientPolicy directly from the
             // view model's own PatientPolicy rather than from the MapPatientPolicy helper. The
             // other members match the first chain one for one.
             AutoMapper.Mapper.CreateMap<PrivateInsuranceEditViewModel, PatientPrivateInsurer>()
                .ForMember(d => d.PatientPolicy, opt => opt.MapFrom(src => src.PatientPolicy))
                .ForMember(d => d.PatientPrivateInsurerId, opt => opt.MapFrom(src => src.PatientPrivateInsurerId))
                .ForMember(d => d.PrivateInsurerId, opt => opt.MapFrom(src => src.PrivateInsurerId))
                .ForMember(d => d.EmailAddress, opt => opt.MapFrom(src => src.EmailAddress))
                .ForMember(d => d.PhoneNumber, opt => opt.MapFrom(src => src.PhoneNumber))
                .ForMember(d => d.VisitLimit, opt => opt.MapFrom(src => src.VisitLimit))
                .ForMember(d => d.FaxNumber, opt => opt.MapFrom(src => src.FaxNumber))
                .ForMember(d => d.MediganInsurerCode, opt => opt.MapFrom(src => src.MediganInsurerCode))
                .ForMember(d => d.CgisInsurerCode, opt => opt.MapFrom(src => src.CgisInsurerCode))
                .ForMember(d => d.PlanBenefitPackageId, opt => opt.MapFrom(src => src.PlanBenefitPackageId))
                .ForMember(d => d.EmployerGroupInsuranceId, opt => opt.MapFrom(src => src.EmployerGroupInsuranceId))
                .ForMember(d => d.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
                .ForMember(d => d.ChartCopyRequirementDescription, opt => opt.MapFrom(src => src.ChartCopyRequirementDescription));   

            // This second PatientPolicy chain reads Employed and PolicyHolder directly from the
            // view model instead of using the helpers. It keeps the same renames for PolicyId,
            // CoPayAmount and PatientPolicyId. EmployerEntityValidations is not listed here.
            AutoMapper.Mapper.CreateMap<PrivateInsuranceEditViewModel, PatientPolicy>()
                .ForMember(d => d.Employed, opt => opt.MapFrom(src => src.Employed))
                .ForMember(d => d.EffectiveTo, opt => opt.MapFrom(src => src.EffectiveTo))
                .ForMember(d => d.GroupName, opt => opt.MapFrom(src => src.GroupName))
                .ForMember(d => d.PatientPolicyId, opt => opt.MapFrom(src => src.PatientPolicyID))
                .ForMember(d => d.PolicyHolder, opt => opt.MapFrom(src => src.PolicyHolder))
                .ForMember(d => d.PolicyHolderId, opt => opt.MapFrom(src => src.PolicyHolderId))
                .ForMember(d => d.PolicyHolderType, opt => opt.MapFrom(src => src.PolicyHolderType))
                .ForMember(d => d.PolicyId, opt => opt.MapFrom(src => src.PolicyNumber))
                .ForMember(d => d.VisitTypeCode, opt => opt.MapFrom(src => src.VisitTypeCode))
                .ForMember(d => d.CoPayAmount, opt => opt.MapFrom(src => src.CoPaymentAmount));

            // Reduces an insurer link to the label of its PrivateInsurer. A null link or a null
            // PrivateInsurer gives null.
            AutoMapper.Mapper.CreateMap<PatientPrivateInsurer, string>()
                .ConvertUsing(items => items == null ? null : items.PrivateInsurer == null ? null : items.PrivateInsurer.Label);

            // Uses the same lambda as the converter above, giving the PrivateInsurer label or
            // null.
            AutoMapper.Mapper.CreateMap<PatientPrivateInsurer, string>()
                .ConvertUsing(items => items == null ? null : items.PrivateInsurer == null ? null : items.PrivateInsurer.Label);

            // A null link gives null. Otherwise PrivateInsurerId is returned as it is, without
            // checking whether the insurer object is loaded.
            AutoMapper.Mapper.CreateMap<PatientPrivateInsurer, long?>()
                .ConvertUsing(items => items == null ? null : items.PrivateInsurerId);
            #endregion

            // Each policy holder member is named explicitly and read from the source member with
            // the same name, including Person, PrimaryResidence and the SelfPolicyHolder flag.
            Mapper.CreateMap<PolicyHolderEditViewModel, PolicyHolder>()
                .ForMember(d => d.PolicyHolderId, opt => opt.MapFrom(src => src.PolicyHolderId))
                .ForMember(d => d.PolicyHolderType, opt => opt.MapFrom(src => src.PolicyHolderType))
                .ForMember(d => d.Person, opt => opt.MapFrom(src => src.Person))
                .ForMember(d => d.PolicyNumber, opt => opt.MapFrom(src => src.PolicyNumber))
                .ForMember(d => d.EffectiveFrom, opt => opt.MapFrom(src => src.EffectiveFrom))
                .ForMember(d => d.EffectiveTo, opt => opt.MapFrom(src => src.EffectiveTo))
                .ForMember(d => d.PrimaryResidence, opt => opt.MapFrom(src => src.PrimaryResidence))
                .ForMember(d => d.SelfPolicyHolder, opt => opt.MapFrom(src => src.SelfPolicyHolder));

            // Builds an address edit model from the policy holder's flat address fields. Only
            // Address1, Address2, City, State, ZipCode, Phone1 and Extension1 are set, and every
            // other member of the new AddressEditViewModel keeps its default. A null holder gives
            // null.
            Mapper.CreateMap<PolicyHolderEditViewModel, AddressEditViewModel>()
                .ConvertUsing(items => items == null ? null :
            new AddressEditViewModel {Address1 = items.Address1, Address2 = items.Address2, City = items.City, State = items.State, ZipCode = items.ZipCode, Phone1 = items.Phone1, Extension1 = items.Extension1});

            

            // Reaches the Insurer through the link's PrivateInsurer. A null at either level gives
            // null, never an empty Insurer.
            AutoMapper.Mapper.CreateMap<PatientPrivateInsurer, Insurer>()
                .ConvertUsing(items => items == null ? null : items.PrivateInsurer == null ? null : items.PrivateInsurer.Insurer);

            // Produces an Insurer stub that carries only Code. A maintenance item with no code
            // gives null, so no Insurer is implied, and all other Insurer members stay at their
            // defaults.
            AutoMapper.Mapper.CreateMap<InsuranceMaintenanceItemEditViewModel, Insurer>()
                .ConvertUsing(items => items == null ? null : items.Code == null ? null : new Brinotec.Common.Models.Insurer { Code = items.Code});


            // For the insurance popup model, produces a stub that carries only Code. A null code
            // gives null.
            AutoMapper.Mapper.CreateMap<InsurancePopupEditViewModel, Insurer>()
               .ConvertUsing(items => items == null ? null : items.Code == null ? null : new Brinotec.Common.Models.Insurer { Code = items.Code});


            // Uses the same Code-only lambda as the maintenance-item converter above.
            AutoMapper.Mapper.CreateMap<InsuranceMaintenanceItemEditViewModel, Insurer>()
                .ConvertUsing(items => items == null ? null : items.Code == null ? null : new Brinotec.Common.Models.Insurer { Code = items.Code});

            // Produces a stub with only IsEhrEnabled set and Code left unset. A null flag gives a
            // null Insurer rather than an Insurer with the flag false.
            AutoMapper.Mapper.CreateMap<InsuranceMaintenanceItemEditViewModel, Insurer>()
                .ConvertUsing(items => items == null ? null : items.IsEhrEnabled == null ? null : new Brinotec.Common.Models.Insurer { IsEhrEnabled = (bool)items.IsEhrEnabled });

            // Produces a stub with only IsOnlineEligibilityEnabled set. A null flag gives null,
            // and Code stays unset.
            AutoMapper.Mapper.CreateMap<InsuranceMaintenanceItemEditViewModel, Insurer>()
                .ConvertUsing(items => items == null ? null : items.IsOnlineEligibilityEnabled == null ? null : new Brinotec.Common.Models.Insurer { IsOnlineEligibilityEnabled = (bool)items.IsOnlineEligibilityEnabled });

            // Produces a stub with only IsOnlinePaymentEnabled set. A null flag gives null instead
            // of false.
            AutoMapper.Mapper.CreateMap<InsuranceMaintenanceItemEditViewModel, Insurer>()
            .ConvertUsing(items => items == null ? null : items.IsOnlinePaymentEnabled == null ? null : new Brinotec.Common.Models.Insurer { IsOnlinePaymentEnabled = (bool)items.IsOnlinePaymentEnabled });

            // Builds the fullest maintenance-item form. It needs a non-null Code, and each
            // nullable flag goes through == true, so null becomes false. For example, with
            // IsEhrEnabled null and IsPasEnabled true, the Insurer gets IsEhrEnabled false and
            // IsPasEnabled true.
            AutoMapper.Mapper.CreateMap<InsuranceMaintenanceItemEditViewModel, Insurer>()
                .ConvertUsing(items => items == null ? null : items.Code == null ? null : new Brinotec.Common.Models.Insurer { Code = items.Code, IsEhrEnabled = items.IsEhrEnabled == true, IsOnlineEligibilityEnabled = items.IsOnlineEligibilityEnabled == true, IsOnlinePaymentEnabled = items.IsOnlinePaymentEnabled == true, IsPasEnabled = items.IsPasEnabled == true });

            // For the popup model, produces a stub carrying only Code. A null code gives null.
            AutoMapper.Mapper.CreateMap<InsurancePopupEditViewModel, Insurer>()
                .ConvertUsing(items => items == null ? null : items.Code == null ? null : new Brinotec.Common.Models.Insurer { Code = items.Code });

            // For the popup model, produces a stub with only IsEhrEnabled set. A null flag gives
            // null.
            AutoMapper.Mapper.CreateMap<InsurancePopupEditViewModel, Insurer>()
                .ConvertUsing(items => items == null ? null : items.IsEhrEnabled == null ? null : new Brinotec.Common.Models.Insurer { IsEhrEnabled = (bool)items.IsEhrEnabled });

            // For the popup model, produces a stub with only IsOnlineEligibilityEnabled set. A
            // null flag gives null.
            AutoMapper.Mapper.CreateMap<InsurancePopupEditViewModel, Insurer>()
                .ConvertUsing(items => items == null ? null : items.IsOnlineEligibilityEnabled == null ? null : new Brinotec.Common.Models.Insurer { IsOnlineEligibilityEnabled = (bool)items.IsOnlineEligibilityEnabled });

            // For the popup model, produces a stub with only IsOnlinePaymentEnabled set. A null
            // flag gives null.
            AutoMapper.Mapper.CreateMap<InsurancePopupEditViewModel, Insurer>()
            .ConvertUsing(items => items == null ? null : items.IsOnlinePaymentEnabled == null ? null : new Brinotec.Common.Models.Insurer { IsOnlinePaymentEnabled = (bool)items.IsOnlinePaymentEnabled });

            // Produces a stub with only IsPasEnabled set. A null flag gives a null Insurer rather
            // than one with PAS disabled.
            AutoMapper.Mapper.CreateMap<InsurancePopupEditViewModel, Insurer>()
                .ConvertUsing(items => items == null ? null : items.IsPasEnabled == null ? null : new Brinotec.Common.Models.Insurer { IsPasEnabled = (bool)items.IsPasEnabled });

            // Reduces an Insurer to the text of its Code. A null insurer or a null code gives
            // null.
            AutoMapper.Mapper.CreateMap<Insurer, string>().ConvertUsing(items => items == null
                ? null : items.Code == null ? null : items.Code.ToString());

            // Reduces an Insurer to the text of its Name, with null for a missing insurer or name.
            AutoMapper.Mapper.CreateMap<Insurer, string>().ConvertUsing(items => items == null
               ? null : items.Name == null ? null : items.Name.ToString());

            // Reduces an Insurer to its TimezoneKey as text. A null key gives null, never an empty
            // string.
            AutoMapper.Mapper.CreateMap<Insurer, string>().ConvertUsing(items => items == null
               ? null : items.TimezoneKey == null ? null : items.TimezoneKey.ToString());

            // Reduces an Insurer to the ToString form of WebServiceFormatType, with null when it
            // is unset.
            AutoMapper.Mapper.CreateMap<Insurer, string>().ConvertUsing(items => items == null
               ? null : items.WebServiceFormatType == null ? null : items.WebServiceFormatType.ToString());

            // Reduces an Insurer to its WebServiceUrl as text, with null when either the insurer
            // or the URL is null.
            AutoMapper.Mapper.CreateMap<Insurer, string>().ConvertUsing(items => items == null
               ? null : items.WebServiceUrl == null ? null : items.WebServiceUrl.ToString());

            // Reduces an Insurer to its WebServiceDatabaseName as text. A missing name gives null.
            AutoMapper.Mapper.CreateMap<Insurer, string>().ConvertUsing(items => items == null
               ? null : items.WebServiceDatabaseName == null ? null : items.WebServiceDatabaseName.ToString());

            // For the popup model, produces a Code-only stub. A popup without a code gives null.
            AutoMapper.Mapper.CreateMap<InsurancePopupEditViewModel, Insurer>()
                .ConvertUsing(items => items == null ? null : items.Code == null ? null : new Brinotec.Common.Models.Insurer { Code = items.Code});

            // Produces a popup stub with only IsEhrEnabled set. A null flag gives a null Insurer.
            AutoMapper.Mapper.CreateMap<InsurancePopupEditViewModel, Insurer>()
               .ConvertUsing(items => items == null ? null : items.IsEhrEnabled == null ? null : new Brinotec.Common.Models.Insurer { IsEhrEnabled = (bool)items.IsEhrEnabled });

            // Produces a popup stub with only IsOnlineEligibilityEnabled set. A null flag gives
            // null.
            AutoMapper.Mapper.CreateMap<InsurancePopupEditViewModel, Insurer>()
                .ConvertUsing(items => items == null ? null : items.IsOnlineEligibilityEnabled == null ? null : new Brinotec.Common.Models.Insurer { IsOnlineEligibilityEnabled = (bool)items.IsOnlineEligibilityEnabled });

            // Produces a popup stub with only IsOnlinePaymentEnabled set. A null flag gives null.
            AutoMapper.Mapper.CreateMap<InsurancePopupEditViewModel, Insurer>()
            .ConvertUsing(items => items == null ? null : items.IsOnlinePaymentEnabled == null ? null : new Brinotec.Common.Models.Insurer { IsOnlinePaymentEnabled = (bool)items.IsOnlinePaymentEnabled });

            // Builds the fullest popup form. It needs a Code, and all four flags go through ==
            // true, so a null flag becomes false instead of making the whole result null.
            AutoMapper.Mapper.CreateMap<InsurancePopupEditViewModel, Insurer>()
                .ConvertUsing(items => items == null ? null : items.Code == null ? null : new Brinotec.Common.Models.Insurer { Code = items.Code, IsEhrEnabled = items.IsEhrEnabled == true, IsOnlineEligibilityEnabled = items.IsOnlineEligibilityEnabled == true, IsOnlinePaymentEnabled = items.IsOnlinePaymentEnabled == true, IsPasEnabled = items.IsPasEnabled == true });

            #region EmployerGroupInsuranceViewModel
            // Returns the group's Code, or null for a null group. The inner null check returns the
            // same value as Code itself.
            AutoMapper.Mapper.CreateMap<EmployerGroupInsurance, string>()
                .ConvertUsing(items => items == null ? null : items.Code == null ? null : items.Code);

            // Returns the group's Label, or null when the group is null.
            AutoMapper.Mapper.CreateMap<EmployerGroupInsurance, string>()
                .ConvertUsing(items => items == null ? null : items.Label == null ? null : items.Label);

            // The visit-type collection is named explicitly. The other employer group members are
            // copied by matching names.
            AutoMapper.Mapper.CreateMap<EmployerGroupInsuranceViewModel, EmployerGroupInsurance>()
                .ForMember(d => d.EmployerGroupInsuranceVisitType, opt => opt.MapFrom(src => src.EmployerGroupInsuranceVisitType));

            // Returns the group's own visit-type list rather than building a new one, so changes
            // made to the result also change the group. A null group or a null list gives null.
            AutoMapper.Mapper.CreateMap<EmployerGroupInsurance, List<EmployerGroupInsuranceVisitType>>()
                .ConvertUsing(items => items == null ? null : items.EmployerGroupInsuranceVisitType == null ? null : items.EmployerGroupInsuranceVisitType);

            // Reduces a visit-type link to its VisitType label. A null link or a null VisitType
            // gives null.
            AutoMapper.Mapper.CreateMap<EmployerGroupInsuranceVisitType, string>()
                .ConvertUsing(items => items == null ? null : items.VisitType == null ? null : items.VisitType.Label);

            // Wraps the non-nullable EmployerGroupInsuranceId, so a non-null link never gives
            // null. An ID of 0 gives 0, unlike the Medicaid ID converter, which turns 0 into null.
            AutoMapper.Mapper.CreateMap<EmployerGroupInsuranceVisitType, long?>()
                .ConvertUsing(items => items == null ? null : new long?(items.EmployerGroupInsuranceId));

            // Uses the same lambda as the label converter above, giving the VisitType label or
            // null.
            AutoMapper.Mapper.CreateMap<EmployerGroupInsuranceVisitType, string>()
                .ConvertUsing(items => items == null ? null : items.VisitType == null ? null : items.VisitType.Label);

            // When one visit-type link is copied onto another, PatientPolicies and
            // EmployerGroupInsurance are named explicitly. Matching names carry the remaining
            // members.
            AutoMapper.Mapper.CreateMap<EmployerGroupInsuranceVisitType, EmployerGroupInsuranceVisitType>()
                .ForMember(d => d.PatientPolicies, opt => opt.MapFrom(src => src.PatientPolicies))
                .ForMember(d => d.EmployerGroupInsurance, opt => opt.MapFrom(src => src.EmployerGroupInsurance));

            // Wraps a single visit-type link in a new list with one element. A null link gives
            // null rather than an empty list.
            AutoMapper.Mapper.CreateMap<EmployerGroupInsuranceVisitType, List<EmployerGroupInsuranceVisitType>>()
                .ConvertUsing(items => items == null ? null : new List<EmployerGroupInsuranceVisitType> { items });
            #endregion
        }
       #endregion
    }
}
