/*
 * Registers AutoMapper type maps in the library's static configuration for the patient profile
 * screens. Most sections pair a map from a model type into an edit view model, which fills a form,
 * with maps from that view model into types from the Messages namespace, often Add, Change or
 * Remove variants. Members not named in a ForMember call are matched by name under AutoMapper's
 * conventions. The explicit rules cover renamed members, lookup objects reduced to their IDs, and
 * null or sentinel inputs. These maps must be registered before any Mapper.Map call between these
 * type pairs, or AutoMapper reports a missing map.
 */
using System;
using AutoMapper;
using FluentDateTime;
using Microsoft.Practices.Prism.Modularity;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.ViewModels;
using Brinotec.Modules.PatientProfile.Views;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.ViewModel;

namespace Brinotec.Modules.PatientProfile
{
	public partial class PatientProfileModule : IModule
	{
		/// <summary>
		/// Private and static, so it can only be called from within this partial class. Each
		/// CreateMap adds to one shared static configuration, which is why the whole set is
		/// registered in a single pass.
		/// </summary>
		private static void CreateMaps()
		{
			#region EligibilityModifiersPopup maps.

			//Eligibility Modifiers for Maintenance.
			Mapper.CreateMap<EligibilityModifiers, EligibilityModifiersMaintenanceItemEditViewModel>()
			  .ForMember(dest => dest.ModifierDescription, m => m.MapFrom(source => source.Name))
			  .ForMember(dest => dest.Type, m => m.MapFrom(source => source.Code));

			//Eligibility Modifiers for Popup edit.		
			Mapper.CreateMap<EligibilityModifiers, EligibilityModifiersPopupEditViewModel>()
			  .ForMember(dest => dest.ModifierDescription, m => m.MapFrom(source => source.Name))
			  .ForMember(dest => dest.Type, m => m.MapFrom(source => source.Code));

			#endregion

			#region Employer

			// Reduces the nested State object to its Id for the edit form, and leaves StateId null
			// when the employer has no state.
			Mapper.CreateMap<Employer, EmployerMaintenanceItemEditViewModel>()
			    .ForMember(dest => dest.StateId, m => m.MapFrom(source => ((source.State != null) ? source.State.Id : null)));
			// The same view model feeds both the add and the change message, with members copied
			// by name, so a property renamed on one side stops being copied silently.
			Mapper.CreateMap<EmployerMaintenanceItemEditViewModel, AddEmployer>();
			Mapper.CreateMap<EmployerMaintenanceItemEditViewModel, ChangeEmployer>();

			// The popup editor gets the same State-to-StateId reduction as the maintenance editor
			// above, so changes to one should be mirrored in the other.
			Mapper.CreateMap<Employer, EmployerPopupEditViewModel>()
			     .ForMember(dest => dest.StateId, m => m.MapFrom(source => ((source.State != null) ? source.State.Id : null)));
			Mapper.CreateMap<EmployerPopupEditViewModel, AddEmployer>();
			Mapper.CreateMap<EmployerPopupEditViewModel, ChangeEmployer>();

			#endregion

			#region Register Patient

			// DivisionId comes from the application context's current division, not from the form.
			// A missing community becomes 0 rather than null, while missing tribe or language
			// selections stay null.
			Mapper.CreateMap<RegisterPatientViewModel, RegisterPatient>()
				  .ForMember(d => d.DivisionId, m => m.MapFrom(s => s.AppContext.CurrentDivision.ID.ToString()))
				  .ForMember(d => d.TribeOfMembershipId, m => m.MapFrom(s => ((s.SelectedTribe != null) ? s.SelectedTribe.ID : null)))
				  .ForMember(d => d.PresentCommunityId, m => m.MapFrom(s => ((s.CurrentCommunity == null) ? 0 : s.CurrentCommunity.ID)))
				  .ForMember(d => d.PrimaryLanguageId, m => m.MapFrom(s => ((s.PrimaryLanguage != null) ? s.PrimaryLanguage.ID : null)));

			#endregion

			#region Personal Detail Edit

			// SocialSecurityNumber is renamed to SSN. Every other member of the view model relies
			// on name matching.
			Mapper.CreateMap<PatientDemographics, PersonalDetailEditViewModel>()
			    .ForMember(d => d.SSN, o => o.MapFrom(s => s.SocialSecurityNumber));

			// Straight name-matched copy back into the change message.
			Mapper.CreateMap<PersonalDetailEditViewModel, ChangePatientPersonalDetail>();

			//Language Code Edit
			Mapper.CreateMap<LanguagesEditViewModel, ChangePatientLanguage>()
				.ForMember(x => x.LanguagesEntryDate, x => x.UseValue(null));
			#endregion

			#region Address Edit

			Mapper.CreateMap<Address, AddressEditViewModel>()
				.ForMember(d => d.NonUsPostalCode, o => o.MapFrom(s => s.NonUsZipCode));

			// The community ID is sent as an invariant-culture string, or as null when no
			// community is selected.
			Mapper.CreateMap<AddressEditViewModel, ChangePatientAddress>()
				.ForMember(d => d.CurrentCommunityId, o => o.MapFrom(s => (s.CurrentCommunity == null) ? null :
																	s.CurrentCommunity.ID.ToString(System.Globalization.CultureInfo.InvariantCulture)));
			// Flattens the optional Address of the demographics into the form. Each member checks
			// Address for null on its own, so a patient without an address yields an empty form
			// instead of an exception. CommunityJoiningDate falls back to DateTime.MinValue,
			// because DateTime cannot be null. Nested State, CurrentCommunity and PatientResidence
			// are checked a second time before their IDs are read.
			Mapper.CreateMap<PatientDemographics, AddressEditViewModel>()
				.ForMember(d => d.StreetLine1, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.StreetLine1))
				.ForMember(d => d.StreetLine2, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.StreetLine2))
				.ForMember(d => d.StreetLine3, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.StreetLine3))
				.ForMember(d => d.City, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.City))
				.ForMember(d => d.ZipCode, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.ZipCode))
				.ForMember(d => d.NonUsPostalCode, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.NonUsZipCode))
				.ForMember(d => d.ResidencePhone, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.ResidencePhone))
				.ForMember(d => d.WorkPhone, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.WorkPhone))
				.ForMember(d => d.OtherPhone, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.OtherPhone))
				.ForMember(d => d.CurrentCommunity, o => o.MapFrom(s => (s.Address == null) ? null : s.Address.CurrentCommunity))
				.ForMember(d => d.CommunityJoiningDate, o => o.MapFrom(s => (s.Address == null) ? default(DateTime) : s.Address.CommunityJoiningDate))
				.ForMember(d => d.StateId, o => o.MapFrom(s => (s.Address == null) ? null : (
					(s.Address.State == null) ? null : s.Address.State.Id)))
				.ForMember(d => d.CurrentCommunityId, o => o.MapFrom(s => (s.Address == null) ? null : (
					(s.Address.CurrentCommunity == null) ? null : s.Address.CurrentCommunity.ID.ToString())))
				.ForMember(d => d.RxResidenceId, o => o.MapFrom(s => (s.Address == null) ? null : (
					(s.Address.PatientResidence == null) ? null : s.Address.PatientResidence.ID.ToString())));

			#endregion

			#region Internet Access

			//Internet Question for the Popup edit.		
			Mapper.CreateMap<InternetAccessEditViewModel, ChangeInternetAccessQuestion>()
			  .ForMember(m => m.InternetAccessQuestionCanYouAccessTheInternet, m => m.MapFrom(s => s.InternetAccessQuestionCanYouAccessTheInternet));

			// The view model prefixes its members with InternetAccessQuestion, so none of these
			// would match by name. Each one is mapped explicitly from the shorter source name.
			Mapper.CreateMap<InternetAccessQuestion, InternetAccessEditViewModel>()
				.ForMember(dest => dest.InternetAccessQuestionCanYouAccessTheInternet, opt => opt.MapFrom(source => source.CanYouAccessTheInternet))
				.ForMember(dest => dest.InternetAccessQuestionInternetAccessMethod, opt => opt.MapFrom(source => source.InternetAccessMethod))
				.ForMember(dest => dest.InternetAccessQuestionInternetAccessQuestionDate, opt => opt.MapFrom(source => source.InternetAccessQuestionDate));

			#endregion 

			#region Emergency Contact

			// Contact lookups are reduced to IDs, with null when absent. Note the capital S in
			// RelationShipId on the destination.
			Mapper.CreateMap<Contact, EmergencyContactEditViewModel>()
				.ForMember(d => d.StateId, o => o.MapFrom(s => (s.State != null) ? s.State.Id : null))
				.ForMember(d => d.RelationShipId, o => o.MapFrom(s => (s.Relationship != null) ? s.Relationship.Id : null));

			// An empty StateId string from the form becomes null in the message. For example, "" →
			// null, while "5" stays "5".
			Mapper.CreateMap<EmergencyContactEditViewModel, ChangeEmergencyContactForPatient>()
				.ForMember(o => o.StateId, o => o.MapFrom(s => !String.IsNullOrEmpty(s.StateId) ? s.StateId : null));

			// Fills the same view model from an Address. Empty street or phone strings become
			// null, and ResidencePhone is used as the contact's PhoneNumber.
			Mapper.CreateMap<Address, EmergencyContactEditViewModel>()
				.ForMember(d => d.StreetAddressLine1, o => o.MapFrom(s => !String.IsNullOrEmpty(s.StreetLine1) ? s.StreetLine1 : null))
				.ForMember(d => d.StreetAddressLine2, o => o.MapFrom(s => !String.IsNullOrEmpty(s.StreetLine2) ? s.StreetLine2 : null))
				.ForMember(d => d.StreetAddressLine3, o => o.MapFrom(s => !String.IsNullOrEmpty(s.StreetLine3) ? s.StreetLine3 : null))
				.ForMember(d => d.StateId, o => o.MapFrom(s => (s.State != null) ? s.State.Id : null))
				.ForMember(d => d.PhoneNumber, o => o.MapFrom(s => !String.IsNullOrEmpty(s.ResidencePhone) ? s.ResidencePhone : null));

			#endregion
			#region Family Detail Edit

			// Name-matched copy of the family data into the form.
			Mapper.CreateMap<Family, FamilyEditViewModel>();
			// Negative incomes are clamped before sending. For example, -250 → 0, while 1200 stays
			// 1200.
			Mapper.CreateMap<FamilyEditViewModel, ChangePatientFamilyDetail>()
				.ForMember(o => o.TotalHouseholdIncome, o => o.MapFrom(s => (s.TotalHouseholdIncome < 0) ? 0 : s.TotalHouseholdIncome));
			#endregion

			#region Next of Kin
			//Next of Kin contact edit view model
			Mapper.CreateMap<Contact, NextOfKinEditViewModel>()
				.ForMember(d => d.StateId, o => o.MapFrom(s => (s.State != null) ? s.State.Id : null))
				.ForMember(d => d.RelationShipId, o => o.MapFrom(s => (s.Relationship != null) ? s.Relationship.Id : null));

			//Next of Kin Change message
			Mapper.CreateMap<NextOfKinEditViewModel, ChangeNextOfKin>()
				.ForMember(o => o.StateId, o => o.MapFrom(s => !String.IsNullOrEmpty(s.StateId) ? s.StateId : null));
			//Next of Kin Address view model
			Mapper.CreateMap<Address, NextOfKinEditViewModel>()
				.ForMember(d => d.StreetAddressLine1, o => o.MapFrom(s => !String.IsNullOrEmpty(s.StreetLine1) ? s.StreetLine1 : null))
				.ForMember(d => d.StreetAddressLine2, o => o.MapFrom(s => !String.IsNullOrEmpty(s.StreetLine2) ? s.StreetLine2 : null))
				.ForMember(d => d.StreetAddressLine3, o => o.MapFrom(s => !String.IsNullOrEmpty(s.StreetLine3) ? s.StreetLine3 : null))
				.ForMember(d => d.StateId, o => o.MapFrom(s => (s.State != null) ? s.State.Id : null))
				.ForMember(d => d.PhoneNumber, o => o.MapFrom(s => !String.IsNullOrEmpty(s.ResidencePhone) ? s.ResidencePhone : null));

			#endregion

			#region Tribe

			// The profile's TribeOfMembership object is shown in the OtherTribe member.
			Mapper.CreateMap<PatientsProfile, TribalEditViewModel>()
				.ForMember(m => m.OtherTribe, m => m.MapFrom(s => s.TribeOfMembership));

			// On the way back, only the selected tribe's ID is sent, read directly from
			// OtherTribe.
			Mapper.CreateMap<TribalEditViewModel, ChangePatientTribe>()
				.ForMember(m => m.TribeOfMembershipId, m => m.MapFrom(s => s.OtherTribe.ID));

			// When no tribe is selected, TribeId becomes String.Empty rather than null.
			Mapper.CreateMap<AddOtherTribeViewModel, AddOtherTribe>()
				.ForMember(m => m.TribeId, m => m.MapFrom(s => ((s.OtherTribe != null) ? s.OtherTribe.ID.ToString():String.Empty)));

			#endregion

			#region Alias

			// The alias text is the view model's FullName.
			Mapper.CreateMap<AddAliasViewModel, AddAlias>()
				.ForMember(m => m.Alias, m => m.MapFrom(s => s.FullName));

			// A change also carries the name being edited, EditAliasName, as OldAlias, alongside
			// the new FullName.
			Mapper.CreateMap<AddAliasViewModel, ChangeAlias>()
				.ForMember(m => m.Alias, m => m.MapFrom(s => s.FullName))
				.ForMember(m => m.OldAlias, m => m.MapFrom(s => s.EditAliasName));

			#endregion

			#region Legal Name

			// One view model serves both change and add. The caller chooses the message type.
			Mapper.CreateMap<AddLegalNameViewModel, ChangePatientLegalName>();
			Mapper.CreateMap<AddLegalNameViewModel, AddPatientLegalName>();

			#endregion

			#region HRN

			// FacilityId is taken from the current division in the application context, the same
			// source used for DivisionId when registering a patient.
			Mapper.CreateMap<ChangeHrnViewModel, RecordHealthRecordNumber>()
				.ForMember(m => m.FacilityId, m => m.MapFrom(s => s.AppContext.CurrentDivision.ID.ToString()));

			#endregion

			#region RHI

			// Name-matched round trip: model into form, form into change message.
			Mapper.CreateMap<RestrictedHealthInformation, RhiEditViewModel>();
			Mapper.CreateMap<RhiEditViewModel, ChangeRestrictedHealthInformation>();

			#endregion

			#region NPP

			// Same round-trip pattern as the RHI section.
			Mapper.CreateMap<NoticeOfPrivacyPractices, NppEditViewModel>();
			Mapper.CreateMap<NppEditViewModel, ChangeNoticeOfPrivacyPractices>();

			#endregion

			#region Death Info

			// Death fields are read from the full profile by name matching.
			Mapper.CreateMap<PatientsProfile, DeathInfoEditViewModel>();
			Mapper.CreateMap<DeathInfoEditViewModel, ChangePatientDeathInfo>();

			#endregion

			#region AdvanceDirective

			// The view model maps to the add and change messages, and back from the stored
			// directive, so it can be reused for editing.
			Mapper.CreateMap<AddAdvanceDirectiveViewModel, AddAdvanceDirective>();
			Mapper.CreateMap<AddAdvanceDirectiveViewModel, ChangeAdvanceDirective>();
			Mapper.CreateMap<AdvanceDirective, AddAdvanceDirectiveViewModel>();
			#endregion

			#region LegalDocuments

			// Same three-way pattern as advance directives: to change, to add, and back from the
			// stored document.
			Mapper.CreateMap<AddLegalDocumentViewModel, ChangePatientLegalDocument>();
			Mapper.CreateMap<AddLegalDocumentViewModel, AddPatientLegalDocument>();
			Mapper.CreateMap<PatientsLegalDocs, AddLegalDocumentViewModel>();

			#endregion

			#region SOGI

			// One SOGI view model feeds several messages. Each message reads only its own suffixed
			// fields: LS for legal sex, GI for gender identity, SO for sexual orientation.
			Mapper.CreateMap<PatientsProfile, SogiEditViewModel>();
			// The pronoun values come from PronounsIdd and PronounsOther.
			Mapper.CreateMap<SogiEditViewModel, ChangePronouns>()
				.ForMember(m => m.PronounsText, m => m.MapFrom(s => s.PronounsIdd))
				.ForMember(m => m.PronounOther, m => m.MapFrom(s => s.PronounsOther));
			// Source uses long.MinValue as the "no document" marker, giving String.Empty. Any
			// other ID is sent as its decimal string, so 42 → "42".
			Mapper.CreateMap<SogiEditViewModel, ChangeLegalSex>()
				.ForMember(m => m.EffectiveDate, m => m.MapFrom(s => s.EffectiveDateLS))
				.ForMember(m => m.DateEntered, m => m.MapFrom(s => s.DateEnteredLS))
				.ForMember(m => m.LegalSexText, m => m.MapFrom(s => s.LegalSexId))
				.ForMember(m => m.Source, m => m.MapFrom(s => (s.LegalDocumentId == long.MinValue ? String.Empty : s.LegalDocumentId.ToString())));

			// Only the GI-suffixed fields are used for gender identity.
			Mapper.CreateMap<SogiEditViewModel, ChangeGenderIdentity>()
				.ForMember(m => m.DateEntered, m => m.MapFrom(s => s.DateEnteredGI))
				.ForMember(m => m.GenderIdentityText, m => m.MapFrom(s => s.GenderIdentityId))
				.ForMember(m => m.Other, m => m.MapFrom(s => s.GIOther));

			// Only the SO-suffixed fields are used for sexual orientation.
			Mapper.CreateMap<SogiEditViewModel, ChangeSexualOrientation>()
				.ForMember(m => m.DateEntered, m => m.MapFrom(s => s.DateEnteredSO))
				.ForMember(m => m.SexualOrientationText, m => m.MapFrom(s => s.SexualOrientationId))
				.ForMember(m => m.Other, m => m.MapFrom(s => s.SOOther));

			//Remove Mapping

			Mapper.CreateMap<SogiEditViewModel, RemovePronouns>()
				.ForMember(m => m.PronounsText, m => m.MapFrom(s => s.PronounsIdd))
				.ForMember(m => m.PronounOther, m => m.MapFrom(s => s.PronounsOther));
			// The remove maps repeat the change maps' member rules, including the long.MinValue
			// marker for Source.
			Mapper.CreateMap<SogiEditViewModel, RemoveLegalSex>()
				.ForMember(m => m.EffectiveDate, m => m.MapFrom(s => s.EffectiveDateLS))
				.ForMember(m => m.DateEntered, m => m.MapFrom(s => s.DateEnteredLS))
				.ForMember(m => m.LegalSexText, m => m.MapFrom(s => s.LegalSexId))
				.ForMember(m => m.Source, m => m.MapFrom(s => (s.LegalDocumentId == long.MinValue ? String.Empty : s.LegalDocumentId.ToString())));

			// Same field choice as ChangeGenderIdentity.
			Mapper.CreateMap<SogiEditViewModel, RemoveGenderIdentity>()
				.ForMember(m => m.DateEntered, m => m.MapFrom(s => s.DateEnteredGI))
				.ForMember(m => m.GenderIdentityText, m => m.MapFrom(s => s.GenderIdentityId))
				.ForMember(m => m.Other, m => m.MapFrom(s => s.GIOther));

			// Same field choice as ChangeSexualOrientation.
			Mapper.CreateMap<SogiEditViewModel, RemoveSexualOrientation>()
				.ForMember(m => m.DateEntered, m => m.MapFrom(s => s.DateEnteredSO))
				.ForMember(m => m.SexualOrientationText, m => m.MapFrom(s => s.SexualOrientationId))
				.ForMember(m => m.Other, m => m.MapFrom(s => s.SOOther));

			//Set Mapping
			Mapper.CreateMap<SogiEditViewModel, SetSogi>();

			#endregion

			#region Migrant

			// Name-matched copy in both directions for migrant and homeless status.
			Mapper.CreateMap<PatientsProfile, MigrantEditViewModel>();
			Mapper.CreateMap<MigrantEditViewModel, ChangeMigrantWorkerHomelessStatus>();

			#endregion

			#region Notes

			// Name-matched round trip for patient notes.
			Mapper.CreateMap<PatientsNotes, NotesEditViewModel>();
			Mapper.CreateMap<NotesEditViewModel, ChangePatientNotes>();

			#endregion

			#region Veteran

			// ServiceConnected is mapped explicitly on the way out, even though the names already
			// match.
			Mapper.CreateMap<VeteranInformation, VeteranEditViewModel>();
			Mapper.CreateMap<VeteranEditViewModel, ChangePatientVeteranInformation>()
				.ForMember(m => m.ServiceConnected, m => m.MapFrom(s => s.ServiceConnected));

			#endregion

			#region Patient Flags

			// IsNationalFlag is true exactly when FlagNameNationalFlag is set. NationalFlagId uses
			// -1 when it is absent. For example, a national flag with ID 7 gives true and 7, and a
			// local-only assignment gives false and -1. The local flag and the approver go to
			// SelectedFlag and SelectedPerson.
			Mapper.CreateMap<PrfAssignment, PatientFlagsEditViewModel>()
				.ForMember(m => m.SelectedFlag, m => m.MapFrom(s => s.FlagNameLocalFlag))
				.ForMember(m => m.SelectedPerson, m => m.MapFrom(s => s.ApprovedBy))
				.ForMember(m => m.IsNationalFlag, m => m.MapFrom(s => s.FlagNameNationalFlag != null))
				.ForMember(m => m.NationalFlagId, m => m.MapFrom(s => (s.FlagNameNationalFlag != null) ? s.FlagNameNationalFlag.ID : -1));

			// Adding an assignment relies entirely on name matching from the edit view model.
			Mapper.CreateMap<PatientFlagsEditViewModel, AddPrfAssignment>();

			// PrfLocalFlagMaintenanceItemEditViewModel
			Mapper.CreateMap<PrfLocalFlag, PrfLocalFlagMaintenanceItemEditViewModel>();
			// Local flag maintenance sends the same view model as either an add or a change
			// message.
			Mapper.CreateMap<PrfLocalFlagMaintenanceItemEditViewModel, AddLocalFlag>();
			Mapper.CreateMap<PrfLocalFlagMaintenanceItemEditViewModel, ChangeLocalFlag>();

			// Patient Flag Edit Message
			Mapper.CreateMap<PatientFlagsEditViewModel, ChangePrfAssignment>()
				.ForMember(d => d.PrfAssignmentId, m => m.MapFrom(s => Convert.ToInt64(s.PrfAssignmentId)));
									
			#endregion
		}
	}
}
