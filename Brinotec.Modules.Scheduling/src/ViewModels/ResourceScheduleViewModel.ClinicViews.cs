/*
 * Handles the clinic side of the resource schedule: adding and removing clinic views, filtering
 * appointments by the selected statuses, loading clinic parameters and weekly availability,
 * fitting the visible hours to that availability, keeping the selected resource group consistent
 * with the selected clinics, and turning a command argument into a new appointment. Adding a
 * clinic checks the group, builds the clinic resource, loads appointments and asks for parameters;
 * if they are not ready yet, ParametersChangedOrNew finishes the work when the service calls back.
 * Availability comes back through ObserveAvailabilityProvider, which refreshes MasterSlot and
 * recalculates the display hours. All of these share the selection, parameter and display settings
 * held in State.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;

	using FluentDateTime;

	using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

	using Telerik.Windows.Controls;
	using Telerik.Windows.Controls.ExtensionMethods;
	using Telerik.Windows.Controls.ScheduleView;

	using Brinotec.Modules.Scheduling.ExtensionMethods;
	using Brinotec.Client.Infrastructure.Extensions;
	using Brinotec.Modules.Scheduling.Model;
	using Brinotec.Modules.Scheduling.Models;
	using Brinotec.Modules.Scheduling.Resources;
	using Brinotec.Modules.Scheduling.Services;

	public partial class ResourceScheduleViewModel : ScheduleViewModelBase
	{
		private void ProcessAddClinicView(SchedulingResourceAccess resourceAccess)
		{
			this.GroupCheckOnClinicAdded(resourceAccess);
			this.BuildClinicResource(resourceAccess);
			// The tiny increment makes CurrentZoom change value, the same nudge
			// CalculateDisplayMode applies after it changes the display hours.
			this.State.CurrentZoom += .0000001;
			var id = resourceAccess.Resource.HospitalLocation.ID;

			this.GetAppointments(id);

			// A null result means the parameters are not available yet; the view stays modal-busy
			// until ParametersChangedOrNew, passed here as the callback, clears IsModalBusy.
			var parameter = this.ParameterService.GetParameters(id, p => this.ParametersChangedOrNew(resourceAccess, p));
			if (parameter == null)
			{
				this.IsModalBusy = true;
				return;
			}

			if (!parameter.ClinicParameters.Active)
			{
				// After the inactive-clinic message closes, the clinic is deselected: in month
				// view the single month clinic is cleared, otherwise it is removed from
				// SelectedClinics.
				this.ErrorNotification.Raise(
					new Confirmation
						{ Content = ConfirmationStrings.InactiveClinic, Title = "Inactive Clinic" },
					c =>
						{
							if (this.State.CurrentViewMode == ScheduleViewMode.Month)
							{
								this.State.SelectedClinicForMonth = null;
							}
							else
							{
								this.State.SelectedClinics.Remove(resourceAccess);
							}
						});
				return;
			}

			// Any entry with the same ID is replaced, so this path keeps one parameter set per ID
			// in State.Parameters.
			var existingParameters = this.State.Parameters.FirstOrDefault(y => y.ID == parameter.ID);
			if (existingParameters != null)
			{
				this.State.Parameters.Remove(existingParameters);
			}

			this.State.Parameters.Add(parameter);

			// Month view needs no weekly availability, so no availability request is made.
			if (this.State.CurrentViewMode == ScheduleViewMode.Month)
			{
				return;
			}

			this.GetClinicAvailability(resourceAccess);
		}

		private void ProcessRemoveClinicView(SchedulingResourceAccess resourceAcess)
		{
			this.RemoveClinicResource(resourceAcess);
			// The clinic's appointments are dropped, then the filtered list is rebuilt from
			// scratch by replaying each still-selected status.
			this.Appointments.RemoveAll(
				x => x.AppointmentData.ClinicId == resourceAcess.Resource.HospitalLocation.ID);

			this.FilteredAppointments.Clear();
			foreach (var status in this.State.SelectedStatuses)
			{
				this.ProcessAddStatus(status);
			}

			this.GroupCheckOnClinicRemoved(resourceAcess);
		}

		/// <summary>
		/// With exactly one status selected the filtered list is replaced; with more, this status's
		/// appointments are appended. Each batch is sorted by CheckedIn when set, else ScheduledOn,
		/// so an appointment scheduled 08:30 but checked in 09:05 sorts at 09:05.
		/// </summary>
		private void ProcessAddStatus(IEquatable<ICategory> status)
		{
			if (status == null)
			{
				return;
			}

			if (this.State.SelectedStatuses.Count == 1)
			{
				this.FilteredAppointments.Clear();
				this.FilteredAppointments.AddRange(from appointment in this.Appointments
					where appointment.Category == status
					let checkedIn = appointment.AppointmentData.CheckedIn
					orderby checkedIn.HasValue ? checkedIn : appointment.AppointmentData.ScheduledOn
					select appointment);
			}
			else
			{
				this.FilteredAppointments.AddRange(from appointment in this.Appointments
					where appointment.Category == status
					let checkedIn = appointment.AppointmentData.CheckedIn
					orderby checkedIn.HasValue ? checkedIn : appointment.AppointmentData.ScheduledOn
					select appointment);
			}
		}

		private void ProcessRemoveStatus(IEquatable<ICategory> status)
		{
			if (status == null)
			{
				return;
			}

			// Once no status is selected the whole filtered list is emptied; otherwise only
			// appointments of this category are taken out.
			if (this.State.SelectedStatuses.Count != 0)
			{
				this.FilteredAppointments.RemoveAll(x => x.Category == status);
			}
			else
			{
				this.FilteredAppointments.Clear();
			}
		}

		private void ParametersChangedOrNew(SchedulingResourceAccess resourceAccess, SchedulingResourceParameters p)
		{
			// The callback result is ignored unless the clinic is still selected, either in
			// SelectedClinics or as the month-view clinic; in that case IsModalBusy is left as it
			// was.
			if (this.State.SelectedClinics.Contains(resourceAccess) || (this.State.CurrentViewMode == ScheduleViewMode.Month && this.State.SelectedClinicForMonth == resourceAccess))
			{
				if (!p.ClinicParameters.Active)
				{
					this.ErrorNotification.Raise(
						new Confirmation { Content = ConfirmationStrings.InactiveClinic, Title = "Inactive Clinic" },
						c =>
							{
								if (this.State.CurrentViewMode == ScheduleViewMode.Month && this.State.SelectedClinicForMonth == resourceAccess)
								{
									this.State.SelectedClinicForMonth = null;
								}
								else
								{
									this.State.SelectedClinics.Remove(resourceAccess);
								}
							});

					this.IsModalBusy = false;
					return;
				}

				// The resource is removed and rebuilt so it reflects the new parameters before
				// availability is requested again.
				this.RemoveClinicResource(resourceAccess);
				this.BuildClinicResource(resourceAccess);

				var matchingP = this.State.Parameters.FirstOrDefault(y => y.ID == p.ID);
				if (matchingP != null)
				{
					this.State.Parameters.Remove(matchingP);
				}

				this.State.Parameters.Add(p);

				this.GetClinicAvailability(resourceAccess);
				this.IsModalBusy = false;
			}
		}


		private void GetClinicAvailability(SchedulingResourceAccess resource, bool forceRefresh = false)
		{
			var id = resource.Resource.CombinedId;
			var key = resource.Resource.TimeScale;

			IResourceType resourceType;
			// A time scale with no registered resource type ends the request silently.
			if (!this.resourceTypeDictionary.TryGetValue(key, out resourceType))
			{
				return;
			}

			// The schedule resource is matched by ResourceName against the clinic's CombinedId; it
			// may be null when none matches.
			var resourceRoot = resourceType.Resources.Cast<IResource>().FirstOrDefault(res => res.ResourceName == id);

			// Availability is requested for the Sunday-to-Saturday week containing SelectedDate.
			var startDateOfWeek = State.SelectedDate.StartOfWeek(System.DayOfWeek.Sunday);
			var endDateOfWeek = State.SelectedDate.EndOfWeek(System.DayOfWeek.Saturday);

			this.AvailabilityProvider.Subscribe(this.ObserveAvailabilityProvider);
			var clinicParam = resource.Resource;
			this.AvailabilityProvider.TrackAvailability(clinicParam.ID.ToString(), startDateOfWeek, endDateOfWeek, resourceRoot, forceRefresh);
		}

		private void ObserveAvailabilityProvider(IList<Slot> availabilities)
		{
			if (availabilities.Count > 0)
			{
				var firstAvailability = availabilities.First();

				// The first resource of the first slot identifies the clinic; all MasterSlot
				// entries for that resource name are replaced by this batch. An empty batch
				// changes nothing but still clears IsBusy.
				var resourceName = firstAvailability.Resources[0].ResourceName;
				this.MasterSlot.RemoveAll(x => x.Resources[0].ResourceName == resourceName);

				this.MasterSlot.AddRange(availabilities);

				this.CalculateDisplayMode();
			}

			if (this.IsBusy)
			{
				this.IsBusy = false;
			}
		}

		private void CalculateDisplayMode()
		{
			bool viewUpdated = false;
			// Both bounds start at noon: the earliest slot start pulls the begin earlier and the
			// latest end pushes the end later.
			var minSpan = new TimeSpan(12, 0, 0);
			var maxSpan = new TimeSpan(12, 0, 0);

			if (this.MasterSlot.Count > 0)
			{
				foreach (var a in this.MasterSlot)
				{
					if (a.Start.TimeOfDay < minSpan)
					{
						// Begin rounds down to the whole hour one hour before the start, or
						// midnight for starts between 00:00 and 01:00. Example: slots 08:30–17:15
						// give begin 07:00 and end 18:15.
						if (a.Start.TimeOfDay >= 0.Hours() && a.Start.TimeOfDay <= 1.Hours())
						{
							minSpan = new TimeSpan(0, 0, 0);
						}
						else
						{
							var s = a.Start.AddHours(-1);
							minSpan = new TimeSpan(s.TimeOfDay.Hours, 0, 0);
						}
					}

					if (a.End.TimeOfDay >= maxSpan)
					{
						// Ends from 23:00 onward clamp to 23:59:59 so the hour added below cannot
						// roll past midnight.
						if (a.End.TimeOfDay >= 23.Hours() && a.End.TimeOfDay <= 24.Hours())
						{
							maxSpan = 24.Hours().Subtract(1.Seconds());
						}
						else
						{
							var s = a.End.AddHours(1);
							maxSpan = s.TimeOfDay;
						}
					}
				}

				// In PM mode the begin is left for the noon rule below, and in AM mode the end
				// likewise.
				if (this.State.DisplayClinicHoursBegin != minSpan && this.State.DisplayTimeMode != DisplayTimeMode.PM)
				{
					this.State.DisplayClinicHoursBegin = minSpan;
					viewUpdated = true;
				}
				
				if (this.State.DisplayClinicHoursEnd != maxSpan && this.State.DisplayTimeMode != DisplayTimeMode.AM)
				{
					if (maxSpan >= 23.Hours() && maxSpan <= 24.Hours())
					{
						this.State.DisplayClinicHoursEnd = 24.Hours().Subtract(1.Seconds());
					}
					else
					{
						this.State.DisplayClinicHoursEnd = maxSpan;
					}

					viewUpdated = true;
				}
			}
			else
			{
				// Without any slots the full day from 00:00 to 24:00 is shown.
				this.State.DisplayClinicHoursBegin = new TimeSpan(0, 0, 0);
				this.State.DisplayClinicHoursEnd = new TimeSpan(24, 0, 0);
				viewUpdated = true;
			}

			// AM mode always ends at noon and PM mode always begins at noon, overriding the values
			// derived from the slots.
			if (this.State.DisplayTimeMode == DisplayTimeMode.AM && this.State.DisplayClinicHoursEnd != 12.Hours())
			{
				this.State.DisplayClinicHoursEnd = 12.Hours();
				viewUpdated = true;
			}

			if (this.State.DisplayTimeMode == DisplayTimeMode.PM && this.State.DisplayClinicHoursBegin != 12.Hours())
			{
				this.State.DisplayClinicHoursBegin = 12.Hours();
				viewUpdated = true;
			}

			if (viewUpdated)
			{
				this.State.CurrentZoom += .0000001;
			}
		}

		private void GroupCheckOnClinicRemoved(SchedulingResourceAccess resourceAcess)
		{
			// With clinics remaining and no group, a common group is searched; with none
			// remaining, the group is cleared if the removed clinic belonged to it or it is
			// transient.
			if (this.State.SelectedClinics.Count > 0 && this.State.SelectedSchedulingResourceGroup == null)
			{
				this.CheckIfSelectedClinicsHaveACommonGroup();
			}

			if (this.State.SelectedClinics.Count == 0 && this.State.SelectedSchedulingResourceGroup != null)
			{
				if (resourceAcess.Resource.SchedulingResourceGroups.Contains(this.State.SelectedSchedulingResourceGroup) || this.State.SelectedSchedulingResourceGroup.Transient)
				{
					this.State.SelectedSchedulingResourceGroup = null;
				}
			}
		}

		private void GroupCheckOnClinicAdded(SchedulingResourceAccess resourceAcess)
		{
			if (this.State.SelectedSchedulingResourceGroup != null)
			{
				// A clinic outside the selected group clears it, unless the group is transient and
				// the new clinic has no groups of its own.
				if (!resourceAcess.Resource.SchedulingResourceGroups.Contains(this.State.SelectedSchedulingResourceGroup))
				{
					if (!this.State.SelectedSchedulingResourceGroup.Transient)
					{
						this.State.SelectedSchedulingResourceGroup = null;
					}
					else if (resourceAcess.Resource.SchedulingResourceGroups.Count > 0)
					{
						this.State.SelectedSchedulingResourceGroup = null;
					}
				}
			}
			else
			{
				this.CheckIfSelectedClinicsHaveACommonGroup();
			}
		}

		/// <summary>
		/// Selects the first group shared by every selected clinic. Example: clinics with groups
		/// {G1, G2} and {G2} give union {G1, G2}; G1 is missing from the second clinic, so G2 is
		/// selected.
		/// </summary>
		private void CheckIfSelectedClinicsHaveACommonGroup()
		{
			// Figure out all the clinic groups possible
			var resourceGroups = new List<SchedulingResourceGroupVisual>();
			foreach (var selectedClinic in this.State.SelectedClinics)
			{
				foreach (var schedulingResourceGroup in selectedClinic.Resource.SchedulingResourceGroups.Where(x => !resourceGroups.Contains(x)))
				{
					resourceGroups.Add(schedulingResourceGroup);
				}
			}

			// Get the list of combinations that cannot work. 
			var badCombinations = new List<SchedulingResourceGroupVisual>();
			foreach (var selectedClinic in this.State.SelectedClinics)
			{
				foreach (var schedulingResourceGroup in resourceGroups)
				{
					if (!selectedClinic.Resource.SchedulingResourceGroups.Contains(schedulingResourceGroup))
					{
						badCombinations.Add(schedulingResourceGroup);
					}
				}
			}

			// Remove from the list of possible combinations the bad combinations list. 
			resourceGroups.RemoveAll(badCombinations.Contains);

			if (resourceGroups.Count > 0)
			{
				this.State.SelectedSchedulingResourceGroup = resourceGroups.First();
			}
			else
			{
				var allNoGroups = true;

				// If some clinics have groups but none is shared, the current selection is left
				// unchanged.
				if (this.State.SelectedClinics.Count(clinic => clinic.Resource.SchedulingResourceGroups.Count > 0) > 0)
				{
					allNoGroups = false;
				}

				// When none of the selected clinics has a resource group, use the transient resource group.
				if (allNoGroups)
				{
					// FirstOrDefault yields null when State holds no transient group.
					this.State.SelectedSchedulingResourceGroup =
						this.State.SchedulingResourceGroups.FirstOrDefault(x => x.Transient);
				}
			}
		}

		/// <summary>
		/// Accepts an array holding a Slot and CopiedAppointmentData, a bare Slot, or an existing
		/// appointment, copying its times and resources into a new appointment. Any other argument
		/// returns false.
		/// </summary>
		private bool TryProcessCreateAppointmentParameters(object obj, out ScheduleViewAppointment appointment, out CopiedAppointmentData copiedAppointmentData)
		{
			appointment = null;
			copiedAppointmentData = null;

			if (obj is object[])
			{
				var multiData = obj as object[];
				var sourceSlot = multiData[0] as Slot;
				// The copied data is cast with as, so it is null when the second element is of
				// another type.
				copiedAppointmentData = multiData[1] as CopiedAppointmentData;

				if (sourceSlot == null)
				{
					return false;
				}

				appointment = new ScheduleViewAppointment { Start = sourceSlot.Start, End = sourceSlot.End };

				appointment.Resources.AddRange(sourceSlot.Resources);
				return true;
			}

			if (obj is Slot)
			{
				var sourceSlot = obj as Slot;

				appointment = new ScheduleViewAppointment() { Start = sourceSlot.Start, End = sourceSlot.End };
				appointment.Resources.AddRange(sourceSlot.Resources);
				return true;
			}

			if (obj is ScheduleViewAppointment)
			{
				var sourceAppointment = obj as ScheduleViewAppointment;

				appointment = new ScheduleViewAppointment
				{
					Start = sourceAppointment.Start,
					End = sourceAppointment.End,
				};
				// Only an existing appointment carries its waiting-list link, and only this path
				// checks the slot with CanExecuteCreateAppointment, showing an error when it
				// fails.
				appointment.ClinicWaitingList = sourceAppointment.ClinicWaitingList;

				appointment.Resources.AddRange(sourceAppointment.Resources);

				var slot = new Slot { Start = sourceAppointment.Start, End = sourceAppointment.End };
				slot.Resources.AddRange(sourceAppointment.Resources);

				if (this.CanExecuteCreateAppointment(slot))
				{
					return true;
				}

				this.ShowErrorMessage("Time Slot Is Not Valid", SchedulingErrorStrings.TimeSlotIsNotValid, appointment.ClinicWaitingList);
				return false;
			}

			return false;
		}

	}
}
