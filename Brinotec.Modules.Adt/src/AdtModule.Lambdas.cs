/*
 * Supplies the per-member mapping callbacks that AutoMapper configuration uses for the admission,
 * discharge and transfer view models, ward location configurations and authorization dates. Each
 * internal method receives a member configuration expression and either registers a MapFrom
 * resolver or tells AutoMapper to Ignore the member. Most resolvers flatten a nested object into
 * one scalar, such as an ID, name or flag. When the nested object is null they return null, 0 or
 * false instead of dereferencing it. Ward bed counts are delegated to
 * AdtModule.CalculateNumberOfBeds, and the ward authorization list is reduced to the latest entry
 * for each listed bed-type code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Microsoft.Practices.Prism.Modularity;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt
{
    public partial class AdtModule : IModule
    {
	    private sealed partial class Lambdas
	    {
			/// <summary>
			/// Shared instance that mapping definitions can pass method groups from. The methods
			/// shown read no instance fields, so this instance and any other built through the
			/// public constructor give the same resolvers.
			/// </summary>
			public static readonly Lambdas Instance = new Lambdas();

			public Lambdas()
			{
			}

			/// <summary>
			/// Copies the view model's Datetime unchanged; no null handling is needed because
			/// nothing nested is read.
			/// </summary>
			internal void MapAdmitDatetime(IMemberConfigurationExpression<AdmitPatientViewModel> map)
			{
				map.MapFrom((AdmitPatientViewModel vm) => vm.Datetime);
			}

			/// <summary>
			/// Flattens the selected patient to its ID string. A view model with no patient maps to
			/// null rather than throwing on vm.Patient.ID.
			/// </summary>
			internal void MapAdmitPatientId(IMemberConfigurationExpression<AdmitPatientViewModel> map)
			{
				map.MapFrom(delegate(AdmitPatientViewModel vm)
				{
					string result;
					if (vm.Patient != null)
					{
						result = vm.Patient.ID;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Maps the attending physician's Id, or null when no physician is set on the admit
			/// form.
			/// </summary>
			internal void MapAdmitAttendingPhysicianId(IMemberConfigurationExpression<AdmitPatientViewModel> map)
			{
				map.MapFrom(delegate(AdmitPatientViewModel vm)
				{
					string result;
					if (vm.AttendingPhysician != null)
					{
						result = vm.AttendingPhysician.Id;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Unlike the discharge mapping, admit sends the transfer facility's Name rather than
			/// its numeric ID. The result is null when no facility is selected.
			/// </summary>
			internal void MapAdmitTransferFacilityName(IMemberConfigurationExpression<AdmitPatientViewModel> map)
			{
				map.MapFrom(delegate(AdmitPatientViewModel vm)
				{
					string result;
					if (vm.SelectedTransferFacility != null)
					{
						result = vm.SelectedTransferFacility.Name;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Takes the ID of the treating specialty picked on the form, or null when none is
			/// picked.
			/// </summary>
			internal void MapAdmitTreatingSpecialtyId(IMemberConfigurationExpression<AdmitPatientViewModel> map)
			{
				map.MapFrom(delegate(AdmitPatientViewModel vm)
				{
					string result;
					if (vm.SelectedFacilityTreatingSpecialty != null)
					{
						result = vm.SelectedFacilityTreatingSpecialty.ID;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Maps the admitting provider's Id, or null when no provider is chosen.
			/// </summary>
			internal void MapAdmitAdmittingProviderId(IMemberConfigurationExpression<AdmitPatientViewModel> map)
			{
				map.MapFrom(delegate(AdmitPatientViewModel vm)
				{
					string result;
					if (vm.AdmittingProvider != null)
					{
						result = vm.AdmittingProvider.Id;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			internal void MapDischargeDatetime(IMemberConfigurationExpression<DischargePatientViewModel> map)
			{
				map.MapFrom((DischargePatientViewModel vm) => vm.Datetime);
			}

			/// <summary>
			/// The facility ID is sent only when a facility is selected and ShowTransferTextBox is
			/// true. Otherwise the long target gets 0. For example, if a facility with ID 42 is
			/// selected but ShowTransferTextBox is false, the result is 0, so a selection left over
			/// after the transfer option was turned off is not sent.
			/// </summary>
			internal void MapDischargeTransferFacilityId(IMemberConfigurationExpression<DischargePatientViewModel> map)
			{
				map.MapFrom(delegate(DischargePatientViewModel vm)
				{
					long result;
					if (vm.SelectedTransferFacility != null && vm.ShowTransferTextBox)
					{
						result = vm.SelectedTransferFacility.ID;
					}
					else
					{
						result = 0;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Converts the current ward location's numeric ID to a string for the target. When
			/// there is no inpatient admission the result is null.
			/// </summary>
			internal void MapDischargeWardLocationId(IMemberConfigurationExpression<DischargePatientViewModel> map)
			{
				map.MapFrom(delegate(DischargePatientViewModel vm)
				{
					string result;
					if (vm.InpatientAdmission != null)
					{
						result = vm.InpatientAdmission.CurrentWardLocation.ID.ToString();
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Maps the discharged patient's ID, or null with no patient.
			/// </summary>
			internal void MapDischargePatientId(IMemberConfigurationExpression<DischargePatientViewModel> map)
			{
				map.MapFrom(delegate(DischargePatientViewModel vm)
				{
					string result;
					if (vm.Patient != null)
					{
						result = vm.Patient.ID;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			internal void MapDischargeMovementTypeCode(IMemberConfigurationExpression<DischargePatientViewModel> map)
			{
				map.MapFrom(delegate(DischargePatientViewModel vm)
				{
					string result;
					// The code is sent only when both the movement type and its GarralinCode are set;
					// either missing gives null.
					if (vm.SelectedFacilityMovementType != null && vm.SelectedFacilityMovementType.GarralinCode != null)
					{
						result = vm.SelectedFacilityMovementType.GarralinCode;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Here the admission ID stays a long and falls back to 0. The transfer mappings below
			/// turn the same ID into a string that falls back to null.
			/// </summary>
			internal void MapDischargeAdmissionId(IMemberConfigurationExpression<DischargePatientViewModel> map)
			{
				map.MapFrom(delegate(DischargePatientViewModel vm)
				{
					long result;
					if (vm.InpatientAdmission != null)
					{
						result = vm.InpatientAdmission.ID;
					}
					else
					{
						result = 0;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Copies the transfer time from the provider-transfer form unchanged.
			/// </summary>
			internal void MapTransferProviderDatetime(IMemberConfigurationExpression<TransferProviderViewModel> map)
			{
				map.MapFrom((TransferProviderViewModel vm) => vm.Datetime);
			}

			/// <summary>
			/// Stringifies the admission's numeric ID for the provider transfer, or gives null when
			/// no admission is loaded.
			/// </summary>
			internal void MapTransferProviderAdmissionId(IMemberConfigurationExpression<TransferProviderViewModel> map)
			{
				map.MapFrom(delegate(TransferProviderViewModel vm)
				{
					string result;
					if (vm.InpatientAdmission != null)
					{
						result = vm.InpatientAdmission.ID.ToString();
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Maps the new attending physician's Id for a provider transfer, or null when none is
			/// set.
			/// </summary>
			internal void MapTransferProviderAttendingPhysicianId(IMemberConfigurationExpression<TransferProviderViewModel> map)
			{
				map.MapFrom(delegate(TransferProviderViewModel vm)
				{
					string result;
					if (vm.AttendingPhysician != null)
					{
						result = vm.AttendingPhysician.Id;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Maps the patient's ID for a provider transfer, or null with no patient.
			/// </summary>
			internal void MapTransferProviderPatientId(IMemberConfigurationExpression<TransferProviderViewModel> map)
			{
				map.MapFrom(delegate(TransferProviderViewModel vm)
				{
					string result;
					if (vm.Patient != null)
					{
						result = vm.Patient.ID;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// A provider transfer keeps the admission's current treating specialty, so the value
			/// is read from the admission rather than from a form selection. Both the admission and
			/// its current specialty must be non-null, otherwise the result is null.
			/// </summary>
			internal void MapTransferProviderTreatingSpecialtyId(IMemberConfigurationExpression<TransferProviderViewModel> map)
			{
				map.MapFrom(delegate(TransferProviderViewModel vm)
				{
					string result;
					if (vm.InpatientAdmission != null && vm.InpatientAdmission.CurrentFacilityTreatingSpecialty != null)
					{
						result = vm.InpatientAdmission.CurrentFacilityTreatingSpecialty.ID;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Copies the transfer time from the specialty-transfer form unchanged.
			/// </summary>
			internal void MapTransferSpecialtyDatetime(IMemberConfigurationExpression<TransferSpecialtyViewModel> map)
			{
				map.MapFrom((TransferSpecialtyViewModel vm) => vm.Datetime);
			}

			/// <summary>
			/// Admission ID as a string, or null when no admission is loaded.
			/// </summary>
			internal void MapTransferSpecialtyAdmissionId(IMemberConfigurationExpression<TransferSpecialtyViewModel> map)
			{
				map.MapFrom(delegate(TransferSpecialtyViewModel vm)
				{
					string result;
					if (vm.InpatientAdmission != null)
					{
						result = vm.InpatientAdmission.ID.ToString();
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Unlike the provider transfer, a specialty transfer sends the newly selected
			/// specialty's ID, or null when nothing is selected.
			/// </summary>
			internal void MapTransferSpecialtyTreatingSpecialtyId(IMemberConfigurationExpression<TransferSpecialtyViewModel> map)
			{
				map.MapFrom(delegate(TransferSpecialtyViewModel vm)
				{
					string result;
					if (vm.SelectedFacilityTreatingSpecialty != null)
					{
						result = vm.SelectedFacilityTreatingSpecialty.ID;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Maps the patient's ID for a specialty transfer, or null with no patient.
			/// </summary>
			internal void MapTransferSpecialtyPatientId(IMemberConfigurationExpression<TransferSpecialtyViewModel> map)
			{
				map.MapFrom(delegate(TransferSpecialtyViewModel vm)
				{
					string result;
					if (vm.Patient != null)
					{
						result = vm.Patient.ID;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Maps the attending physician's Id for a specialty transfer, or null when none is
			/// set.
			/// </summary>
			internal void MapTransferSpecialtyAttendingPhysicianId(IMemberConfigurationExpression<TransferSpecialtyViewModel> map)
			{
				map.MapFrom(delegate(TransferSpecialtyViewModel vm)
				{
					string result;
					if (vm.AttendingPhysician != null)
					{
						result = vm.AttendingPhysician.Id;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// A bed transfer maps only its time and admission ID; it has no patient, physician or
			/// specialty resolvers.
			/// </summary>
			internal void MapTransferBedDatetime(IMemberConfigurationExpression<TransferBedViewModel> map)
			{
				map.MapFrom((TransferBedViewModel vm) => vm.Datetime);
			}

			/// <summary>
			/// Admission ID as a string for the bed transfer, or null when no admission is loaded.
			/// </summary>
			internal void MapTransferBedAdmissionId(IMemberConfigurationExpression<TransferBedViewModel> map)
			{
				map.MapFrom(delegate(TransferBedViewModel vm)
				{
					string result;
					if (vm.InpatientAdmission != null)
					{
						result = vm.InpatientAdmission.ID.ToString();
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Copies the transfer time from the ward-transfer form unchanged.
			/// </summary>
			internal void MapTransferWardDatetime(IMemberConfigurationExpression<TransferWardViewModel> map)
			{
				map.MapFrom((TransferWardViewModel vm) => vm.Datetime);
			}

			/// <summary>
			/// Admission ID as a string for the ward transfer, or null when no admission is loaded.
			/// </summary>
			internal void MapTransferWardAdmissionId(IMemberConfigurationExpression<TransferWardViewModel> map)
			{
				map.MapFrom(delegate(TransferWardViewModel vm)
				{
					string result;
					if (vm.InpatientAdmission != null)
					{
						result = vm.InpatientAdmission.ID.ToString();
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Sends the treating specialty selected on the ward-transfer form, or null when none
			/// is selected.
			/// </summary>
			internal void MapTransferWardTreatingSpecialtyId(IMemberConfigurationExpression<TransferWardViewModel> map)
			{
				map.MapFrom(delegate(TransferWardViewModel vm)
				{
					string result;
					if (vm.SelectedFacilityTreatingSpecialty != null)
					{
						result = vm.SelectedFacilityTreatingSpecialty.ID;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Maps the patient's ID for a ward transfer, or null with no patient.
			/// </summary>
			internal void MapTransferWardPatientId(IMemberConfigurationExpression<TransferWardViewModel> map)
			{
				map.MapFrom(delegate(TransferWardViewModel vm)
				{
					string result;
					if (vm.Patient != null)
					{
						result = vm.Patient.ID;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Maps the attending physician's Id for a ward transfer, or null when none is set.
			/// </summary>
			internal void MapTransferWardAttendingPhysicianId(IMemberConfigurationExpression<TransferWardViewModel> map)
			{
				map.MapFrom(delegate(TransferWardViewModel vm)
				{
					string result;
					if (vm.AttendingPhysician != null)
					{
						result = vm.AttendingPhysician.Id;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// One callback that any ward configuration member can use to be skipped. AutoMapper
			/// then leaves that target member as it is instead of resolving a value for it.
			/// </summary>
			internal void IgnoreWardMember(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.Ignore();
			}

			/// <summary>
			/// Turns the division's numeric ID into a string, or gives null when the ward has no
			/// division.
			/// </summary>
			internal void MapWardDivisionId(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					string result;
					if (s.Division != null)
					{
						result = s.Division.ID.ToString();
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Maps the seriously-ill entry's Id, or null when it is absent.
			/// </summary>
			internal void MapWardSeriouslyIllId(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					string result;
					if (s.SeriouslyIll != null)
					{
						result = s.SeriouslyIll.Id;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Reads GlOrder directly as a double with no null check on the configuration's own
			/// members.
			/// </summary>
			internal void MapWardGlOrder(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					double result;
					result = s.GlOrder;
					return result;
				}
				);
			}

			/// <summary>
			/// The abbreviation, like every field below read through WardDefinition, needs a ward
			/// definition. A ward without one maps to null here.
			/// </summary>
			internal void MapWardAbbreviation(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					string result;
					if (s.WardDefinition != null)
					{
						result = s.WardDefinition.Abbreviation;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// A missing ward definition maps this flag to false rather than null, because the
			/// result is a non-nullable bool.
			/// </summary>
			internal void MapWardIcuScuWard(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					bool result;
					if (s.WardDefinition != null)
					{
						result = s.WardDefinition.IcuScuWard;
					}
					else
					{
						result = false;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Same rule as the ICU/SCU flag: false when there is no ward definition.
			/// </summary>
			internal void MapWardProgressiveCareUnit(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					bool result;
					if (s.WardDefinition != null)
					{
						result = s.WardDefinition.ProgressiveCareUnit;
					}
					else
					{
						result = false;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Each of the bed-count methods from here to MapWardNbBeds passes the whole
			/// authorization list plus one fixed bed-type code to CalculateNumberOfBeds. They
			/// differ only in that code, and each gives 0 when the ward definition is missing.
			/// </summary>
			internal void MapWardAmBeds(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					int result;
					if (s.WardDefinition != null)
					{
						result = AdtModule.CalculateNumberOfBeds(s.WardDefinition.AuthorizationDates, "AM");
					}
					else
					{
						result = 0;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Same pattern as the other bed counts, with its own fixed code.
			/// </summary>
			internal void MapWardPmBeds(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					int result;
					if (s.WardDefinition != null)
					{
						result = AdtModule.CalculateNumberOfBeds(s.WardDefinition.AuthorizationDates, "PM");
					}
					else
					{
						result = 0;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Same pattern as the other bed counts, with its own fixed code.
			/// </summary>
			internal void MapWardObBeds(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					int result;
					if (s.WardDefinition != null)
					{
						result = AdtModule.CalculateNumberOfBeds(s.WardDefinition.AuthorizationDates, "OB");
					}
					else
					{
						result = 0;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Same pattern as the other bed counts, with its own fixed code.
			/// </summary>
			internal void MapWardTbBeds(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					int result;
					if (s.WardDefinition != null)
					{
						result = AdtModule.CalculateNumberOfBeds(s.WardDefinition.AuthorizationDates, "TB");
					}
					else
					{
						result = 0;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Same pattern as the other bed counts, with its own fixed code.
			/// </summary>
			internal void MapWardAlBeds(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					int result;
					if (s.WardDefinition != null)
					{
						result = AdtModule.CalculateNumberOfBeds(s.WardDefinition.AuthorizationDates, "AL");
					}
					else
					{
						result = 0;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Same pattern as the other bed counts, with its own fixed code.
			/// </summary>
			internal void MapWardMhBeds(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					int result;
					if (s.WardDefinition != null)
					{
						result = AdtModule.CalculateNumberOfBeds(s.WardDefinition.AuthorizationDates, "MH");
					}
					else
					{
						result = 0;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Same pattern as the other bed counts, with its own fixed code.
			/// </summary>
			internal void MapWardIcBeds(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					int result;
					if (s.WardDefinition != null)
					{
						result = AdtModule.CalculateNumberOfBeds(s.WardDefinition.AuthorizationDates, "IC");
					}
					else
					{
						result = 0;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Same pattern as the other bed counts, with its own fixed code.
			/// </summary>
			internal void MapWardPcBeds(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					int result;
					if (s.WardDefinition != null)
					{
						result = AdtModule.CalculateNumberOfBeds(s.WardDefinition.AuthorizationDates, "PC");
					}
					else
					{
						result = 0;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Same pattern as the other bed counts, with its own fixed code.
			/// </summary>
			internal void MapWardAsBeds(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					int result;
					if (s.WardDefinition != null)
					{
						result = AdtModule.CalculateNumberOfBeds(s.WardDefinition.AuthorizationDates, "AS");
					}
					else
					{
						result = 0;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Same pattern as the other bed counts, with its own fixed code.
			/// </summary>
			internal void MapWardPsBeds(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					int result;
					if (s.WardDefinition != null)
					{
						result = AdtModule.CalculateNumberOfBeds(s.WardDefinition.AuthorizationDates, "PS");
					}
					else
					{
						result = 0;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Same pattern as the other bed counts, with its own fixed code.
			/// </summary>
			internal void MapWardNbBeds(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					int result;
					if (s.WardDefinition != null)
					{
						result = AdtModule.CalculateNumberOfBeds(s.WardDefinition.AuthorizationDates, "NB");
					}
					else
					{
						result = 0;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// The result is a nullable bool, but the missing-definition branch gives false rather
			/// than null.
			/// </summary>
			internal void MapWardInactive(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					bool? result;
					if (s.WardDefinition != null)
					{
						result = s.WardDefinition.Inactive;
					}
					else
					{
						result = false;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Reduces the ward's authorization history to at most one entry per bed-type code,
			/// keeping the most recent by DateOfAuthorization.
			/// </summary>
			internal void MapWardAuthorizationDates(IMemberConfigurationExpression<WardLocationConfiguration> m)
			{
				m.MapFrom(delegate(WardLocationConfiguration s)
				{
					List<AuthorizationDate> result;
					// A missing definition, a null list and an empty list each yield a new empty
					// list, so the target never receives null.
					if (s.WardDefinition == null)
					{
						result = new List<AuthorizationDate>();
					}
					else if (s.WardDefinition.AuthorizationDates == null || s.WardDefinition.AuthorizationDates.Count == 0)
					{
						result = new List<AuthorizationDate>();
					}
					else
					{
						// Only these eleven codes are kept. Entries whose BedType.Code is not in
						// this array are dropped from the result, and the output follows this
						// array's order, not the input order.
						string[] bedTypeCodes = new string[11]
						{
							"AM",
							"AS",
							"PM",
							"PS",
							"OB",
							"NB",
							"TB",
							"AL",
							"MH",
							"IC",
							"PC"
						};
						List<AuthorizationDate> latestAuthorizations = new List<AuthorizationDate>();
						foreach (string bedTypeCode in bedTypeCodes)
						{
							// Matching uses string equality on BedType.Code, so it is
							// case-sensitive and exact.
							List<AuthorizationDate> authorizationsOfType = s.WardDefinition.AuthorizationDates.Where((AuthorizationDate x) => x.BedType.Code == bedTypeCode).ToList();
							// A code with no entries adds nothing, so the result can hold fewer
							// than eleven items.
							if (authorizationsOfType.Count != 0)
							{
								// A single entry is taken as is, without computing a maximum date.
								if (authorizationsOfType.Count == 1)
								{
									latestAuthorizations.Add(authorizationsOfType[0]);
								}
								else
								{
									// With several entries the latest date wins. For example,
									// three entries of one code dated day 1, day 5 and day 3 give
									// maxDate day 5, and that entry is kept.
									DateTime maxDate = authorizationsOfType.Max((AuthorizationDate x) => x.DateOfAuthorization);
									// If two entries share the maximum date, FirstOrDefault keeps
									// whichever comes first in the ward definition's list.
									latestAuthorizations.Add(authorizationsOfType.FirstOrDefault((AuthorizationDate x) => x.DateOfAuthorization == maxDate));
								}
							}
						}
						result = latestAuthorizations;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Maps the whole BedType object rather than flattening it.
			/// </summary>
			internal void MapAuthorizationBedType(IMemberConfigurationExpression<AuthorizationDate> m)
			{
				m.MapFrom((AuthorizationDate s) => s.BedType);
			}

			/// <summary>
			/// Flattens the bed type to its Id, or null when the authorization has no bed type.
			/// </summary>
			internal void MapAuthorizationBedTypeId(IMemberConfigurationExpression<AuthorizationDate> m)
			{
				m.MapFrom(delegate(AuthorizationDate s)
				{
					string result;
					if (s.BedType != null)
					{
						result = s.BedType.Id;
					}
					else
					{
						result = null;
					}
					return result;
				}
				);
			}

			/// <summary>
			/// Copies the authorization date unchanged.
			/// </summary>
			internal void MapAuthorizationDateOfAuthorization(IMemberConfigurationExpression<AuthorizationDate> m)
			{
				m.MapFrom((AuthorizationDate s) => s.DateOfAuthorization);
			}

			/// <summary>
			/// Copies the authorized bed count unchanged.
			/// </summary>
			internal void MapAuthorizationNumberOfBeds(IMemberConfigurationExpression<AuthorizationDate> m)
			{
				m.MapFrom((AuthorizationDate s) => s.NumberOfBeds);
			}

			/// <summary>
			/// Maps from the view model's AuthorizationBedType member directly, with no null
			/// handling.
			/// </summary>
			internal void MapViewModelAuthorizationBedType(IMemberConfigurationExpression<WardLocationAuthorizationDateViewModel> m)
			{
				m.MapFrom((WardLocationAuthorizationDateViewModel s) => s.AuthorizationBedType);
			}
	    }
    }
}
