/*
 * Loads appointments for the chosen clinics, converts them into schedule view appointments bound
 * to clinic resources, and keeps clinic resource headers and appointment status categories in step
 * with what the user selects. Non-month views work on every clinic in State.SelectedClinics, while
 * month view works on the single State.SelectedClinicForMonth. A refresh sets IsBusy, clears
 * Appointments, asks AppointmentDataProvider to track each clinic over the state's date range and
 * subscribes ObserveAppointmentProvider. That callback replaces the returned appointments,
 * rebuilds FilteredAppointments by status and clears IsBusy. The resource helpers look up the
 * clinic's time scale in resourceTypeDictionary and resourceTypesDictionary to add or remove its
 * GroupHeaderModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using AutoMapper;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Services;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using Appointment = Brinotec.Modules.Scheduling.Models.Appointment;

namespace Brinotec.Modules.Scheduling.ViewModels
{
  public partial class ResourceScheduleViewModel : ScheduleViewModelBase
	{
		/// <summary>
		/// Set by MEF composition through the Import attribute, not created in this class.
		/// </summary>
		[Import]
		public IParameterService ParameterService { get; set; }

    /// <summary>
    /// Looks the appointment up by ID in FilteredAppointments only, and does nothing if it is not
    /// there. Otherwise the item is taken out, its category may change, and it is added back at the
    /// end of the collection.
    /// </summary>
    private void UpdateAppointmentStatus(string appointmentId, AppointmentChangeAction action)
    {
      var appointment = FilteredAppointments.FirstOrDefault(x => x.AppointmentData.ID == appointmentId);

      if (appointment == null)
      {
        return;
      }

      FilteredAppointments.Remove(appointment);

      // Each action moves the category to one fixed status, for example MoveToInProgress sets
      // Charted. The target category is taken from State.SelectedStatuses, so if that status is
      // not selected, Category becomes null. An appointment already in the target status keeps its
      // category and its InFlight flag.
      switch (action)
      {
        case AppointmentChangeAction.MoveToBooked:
          if (appointment.Category == null || appointment.Category.CategoryName != BrinotecStatus.CheckedIn.ToString())
          {
            appointment.Category = State.SelectedStatuses.FirstOrDefault(x => x.CategoryName == BrinotecStatus.CheckedIn.ToString());
            appointment.InFlight = true;
          }

          break;
        case AppointmentChangeAction.MoveToCheckedIn:
          if (appointment.Category == null || appointment.Category.CategoryName != BrinotecStatus.InProgress.ToString())
          {
            appointment.Category = State.SelectedStatuses.FirstOrDefault(x => x.CategoryName == BrinotecStatus.InProgress.ToString());
            appointment.InFlight = true;
          }

          break;
        case AppointmentChangeAction.MoveToInProgress:
          if (appointment.Category == null || appointment.Category.CategoryName != BrinotecStatus.Charted.ToString())
          {
            appointment.Category = State.SelectedStatuses.FirstOrDefault(x => x.CategoryName == BrinotecStatus.Charted.ToString());
            appointment.InFlight = true;
          }

          break;
        case AppointmentChangeAction.MoveToCharted:
          if (appointment.Category == null || appointment.Category.CategoryName != BrinotecStatus.ReadyForCheckout.ToString())
          {
            appointment.Category = State.SelectedStatuses.FirstOrDefault(x => x.CategoryName == BrinotecStatus.ReadyForCheckout.ToString());
            appointment.InFlight = true;
          }

          break;
        case AppointmentChangeAction.MoveToReadyForCheckout:
          if (appointment.Category == null || appointment.Category.CategoryName != BrinotecStatus.PostCare.ToString())
          {
            appointment.Category = State.SelectedStatuses.FirstOrDefault(x => x.CategoryName == BrinotecStatus.PostCare.ToString());
            appointment.InFlight = true;
          }

          break;
        case AppointmentChangeAction.MoveToPostCare:
          if (appointment.Category == null || appointment.Category.CategoryName != BrinotecStatus.Discharged.ToString())
          {
            appointment.Category = State.SelectedStatuses.FirstOrDefault(x => x.CategoryName == BrinotecStatus.Discharged.ToString());
            appointment.InFlight = true;
          }

          break;
        case AppointmentChangeAction.MoveToDischarged:
          if (appointment.Category == null || appointment.Category.CategoryName != BrinotecStatus.CheckedIn.ToString())
          {
            appointment.Category = State.SelectedStatuses.FirstOrDefault(x => x.CategoryName == BrinotecStatus.CheckedIn.ToString());
            appointment.InFlight = true;
          }

          break;
      }

      FilteredAppointments.Add(appointment);
    }

		#region ICommand

		public ICommand UpdateSchedulerOnMonthModeChangedCommand { get; set; }

		/// <summary>
		/// The parameter is unboxed to bool, so any other value throws InvalidCastException. When
		/// it is true, the month clinic's view is removed and every selected clinic's view is
		/// added. When it is false, the reverse happens.
		/// </summary>
		public void ExecuteUpdateSchedulerOnMonthModeChangedCommand(object obj)
		{
			var isMonthView = (bool) obj;

			if (isMonthView)
			{
				if (State.SelectedClinicForMonth != null)
				{
					ProcessRemoveClinicView(State.SelectedClinicForMonth);
				}

				if (State.SelectedClinics.Count > 0)
				{
					foreach (var item in State.SelectedClinics)
					{
						ProcessAddClinicView(item);
					}
				}
			}
			else
			{
				if (State.SelectedClinics.Count > 0)
				{
					foreach (var item in State.SelectedClinics)
					{
						ProcessRemoveClinicView(item);
					}
				}
				if (State.SelectedClinicForMonth != null)
				{
					ProcessAddClinicView(State.SelectedClinicForMonth);
				}
			}
		}


		public ICommand ChangeSchedulerVisibleDateRangeCommand { get; set; }

		public void ExecuteChangeSchedulerVisibleDateRangeCommand()
		{
			RefreshScheduleViewData();
		}

		public ICommand ForceRefreshAppointmentsViewCommand { get; set; }

		/// <summary>
		/// Returns at once while IsBusy, so a second refresh cannot start before
		/// ObserveAppointmentProvider clears the flag. It follows RefreshAppointmentData but passes
		/// forceRefresh as true. If neither branch applies, nothing is loaded and IsBusy stays
		/// false.
		/// </summary>
		public void ExecuteForceRefreshAppointmentsViewCommand()
		{
			if (IsBusy)
				return;

			if (State.SelectedClinics.Count != 0 && State.CurrentViewMode != ScheduleViewMode.Month)
			{
				IsBusy = true;
				// Emptied first because the provider callback refills Appointments from the
				// tracked clinics.
				Appointments.Clear();

				foreach (var resourceAccess in State.SelectedClinics)
				{
					var location = resourceAccess.Resource.HospitalLocation.ID;
					GetAppointments(location, true);	
					GetClinicAvailability(resourceAccess, true);		
				}
				return;
			}

			if (State.CurrentViewMode == ScheduleViewMode.Month && State.SelectedClinicForMonth != null)
			{
				IsBusy = true;
				Appointments.Clear();

				string clinicId = State.SelectedClinicForMonth.Resource.HospitalLocation.ID;

				GetAppointments(clinicId, true);
			}
		}


		public ICommand SelectedClinicForMonthChangedCommand { get; set; }

		/// <summary>
		/// Only acts in month view. The first removed item is removed through an as cast, so a
		/// non-SchedulingResourceAccess item passes null. The added view comes from
		/// State.SelectedClinicForMonth, not from e.AddedItems.
		/// </summary>
		public void ExecuteSelectedClinicForMonthChangedCommand(System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (State.CurrentViewMode == ScheduleViewMode.Month)
			{
				if (e.RemovedItems.Count > 0)
				{
					ProcessRemoveClinicView(e.RemovedItems[0] as SchedulingResourceAccess);
				}

				if (e.AddedItems.Count > 0)
				{
					ProcessAddClinicView(State.SelectedClinicForMonth);
				}
			}
		}


		#endregion

		#region Convert Appointments
		
		/// <summary>
		/// Picks the patient's health record number whose facility Id equals the current division
		/// ID written in invariant culture, if there is one. End is the start plus LengthOfAppt
		/// minutes, for example 09:00 with 45 gives 09:45.
		/// </summary>
		private ScheduleViewAppointment ConvertAppointment(Appointment appointment, IResource resource)
		{
			var hrn = appointment.Patient.HealthRecordNumbers.FirstOrDefault(h => h.Facility.Id == AppContext.CurrentDivision.ID.ToString(CultureInfo.InvariantCulture));

			if (hrn != null)
			{
				appointment.Patient.SetHRN(hrn);
			}

			var length = appointment.LengthOfAppt;

			var scheduleViewAppt = new ScheduleViewAppointment()
			{
				AppointmentData = appointment,
				Start = appointment.AppointmentDateTime,
				TimeMarker = GetAppointmentTimeMarker(appointment.PurposeOfVisit.Id, appointment.BrinotecStatus),
				Category = GetAppointmentCategory(appointment),
				End = appointment.AppointmentDateTime.Add(new TimeSpan(0, length, 0))
			};

			scheduleViewAppt.Resources.Add(resource);

			return scheduleViewAppt;
		}

		/// <summary>
		/// Returns null while statuses are not loaded or when no category name equals the enum name
		/// of the appointment's status.
		/// </summary>
		private ICategory GetAppointmentCategory(Appointment appointment)
		{
			if (State.AppointmentStatuses == null)
			{
				return null;
			}

			return
				State.AppointmentStatuses.FirstOrDefault(
					x => x.CategoryName == appointment.BrinotecStatus.ToString());
		}

		/// <summary>
		/// Only a purpose-of-visit ID of "4" gets a marker. Every other ID gets null, and the
		/// schedule view then shows no time marker.
		/// </summary>
		private static ITimeMarker GetAppointmentTimeMarker(string purposeOfVisitId, BrinotecStatus status)
		{
			if (purposeOfVisitId == "4")
			{
				var brush = new SolidColorBrush(Color.FromArgb(255, 240, 150, 9));
				return new TimeMarker("Walk In", brush);
			}

			return null;
		}

		/// <summary>
		/// First maps each clinic in view, keyed by CombinedId, to its resource in the resource
		/// type for its time scale. A clinic whose time scale has no entry is left out. A clinic
		/// whose resource is not found maps to null.
		/// </summary>
		private IEnumerable<ScheduleViewAppointment> ConvertAppointmentsForActiveResource(IEnumerable<Appointment> appointmentList)
		{
			var convertedList = new List<ScheduleViewAppointment>();
			var resourcesInView = new Dictionary<string, IResource>();

			// Filter and process only the selected clinics
			if (State.CurrentViewMode != ScheduleViewMode.Month)
			{
				foreach (var item in State.SelectedClinics)
				{
					var clinicId = item.Resource.CombinedId;
					var timeScale = item.Resource.TimeScale;

					IResourceType resourceType;
					if (resourceTypeDictionary.TryGetValue(timeScale, out resourceType))
					{
						var clinicResource = resourceType.Resources
							.Cast<IResource>()
							.FirstOrDefault(resource => resource.ResourceName == clinicId);

						resourcesInView[clinicId] = clinicResource;
					}
				}
			}
			else if (State.SelectedClinicForMonth != null)
			{
				var clinicId = State.SelectedClinicForMonth.Resource.CombinedId;
				var timeScale = State.SelectedClinicForMonth.Resource.TimeScale;

				IResourceType resourceType;
				if (resourceTypeDictionary.TryGetValue(timeScale, out resourceType))
				{
					var clinicResource = resourceType.Resources
						.Cast<IResource>()
						.FirstOrDefault(resource => resource.ResourceName == clinicId);

					resourcesInView[clinicId] = clinicResource;
				}
			}

			// Filter appointments by clinic.
			foreach (var appointment in appointmentList)
			{
				// Matches by prefix with a trailing dash, so ClinicId "12" matches a key "12-7"
				// but not "123-7". An appointment is converted once for each matching resource,
				// and one with no match is dropped.
				var clinicIdKey = appointment.ClinicId + "-";

				var matchedResources = resourcesInView
					.Where(kvp => kvp.Key.StartsWith(clinicIdKey))
					.ToList();

				if (matchedResources.Count == 1)
				{
					convertedList.Add(ConvertAppointment(appointment, matchedResources[0].Value));
					continue;
				}

				matchedResources.ForEach(kvp =>
				{
					convertedList.Add(ConvertAppointment(appointment, kvp.Value));
				});
			}

			return convertedList;
		}

		#endregion

		#region Loading Data

		/// <summary>
		/// Same flow as the forced refresh, but lets the provider decide whether to reload, since
		/// forceRefresh defaults to false.
		/// </summary>
		private void RefreshAppointmentData()
		{
			if (State.SelectedClinics.Count != 0 && State.CurrentViewMode != ScheduleViewMode.Month)
			{
				IsBusy = true;
				Appointments.Clear();

				foreach (var resourceAccess in State.SelectedClinics)
				{
					GetAppointments(resourceAccess.Resource.HospitalLocation.ID);
					GetClinicAvailability(resourceAccess);
				}
				return;
			}

			if (State.CurrentViewMode == ScheduleViewMode.Month && State.SelectedClinicForMonth != null)
			{
				IsBusy = true;
				Appointments.Clear();

				GetAppointments(State.SelectedClinicForMonth.Resource.HospitalLocation.ID);
			}
		}

		private void RefreshScheduleViewData()
		{
			RefreshAppointmentData();
		}

		#endregion

		#region Rebuild Resources

		/// <summary>
		/// Does nothing unless both dictionaries have an entry for the clinic's time scale.
		/// </summary>
		private void BuildClinicResource(SchedulingResourceAccess resourceAccess)
		{
			var scale = resourceAccess.Resource.TimeScale;

			ObservableCollection<IResourceType> collection;

			if (!resourceTypesDictionary.TryGetValue(scale, out collection))
			{
				return;
			}

			IResourceType type;

			if (!resourceTypeDictionary.TryGetValue(scale, out type))
			{
				return;
			}


			AssignResource(collection, type, resourceAccess);
		}

		/// <summary>
		/// Returns early if a resource named with the clinic's CombinedId already exists, so
		/// repeated adds never duplicate a header. Permissions come from ActionCatalog for the
		/// named actions and from the access record itself.
		/// </summary>
		private void AssignResource(IList<IResourceType> collection, IResourceType type, SchedulingResourceAccess resourceAccess)
		{
			var exists = false;

			if (type != null && type.Resources.Count > 0)
			{
				var existingResource = type.Resources.Cast<IResource>().Where(res => res.ResourceName == resourceAccess.Resource.CombinedId).ToList();

				if (existingResource.Count > 0)
				{
					exists = true;
				}
			}

			if (exists)
			{
				return;
			}

			var group = type;

      if (group == null)
      {
        return;
      }

			var groupHeader = new GroupHeaderModel()
			{
				DisplayName = resourceAccess.Resource.Name,
				ResourceName = resourceAccess.Resource.CombinedId,
				ResourceType = type.Name,
        CanModifyAppointments = ActionCatalog.CanExecute("CanModifyAppointments", resourceAccess),
        CanModifySchedule = resourceAccess.CanModifySchedule,
        CanOverbook = ActionCatalog.CanExecute("CanOverbookAppointments", resourceAccess)
			};

      if (group.Resources != null)
      {
        group.Resources.Add(groupHeader);
      }

			// Writing the same item back at its own index makes an ObservableCollection raise a
			// Replace change. If the group is missing, IndexOf gives -1 and the indexer throws
			// ArgumentOutOfRangeException.
			collection[collection.IndexOf(group)] = group;
		}

		/// <summary>
		/// Removes the clinic's header from the resource type for its time scale and drops
		/// MasterSlot entries that use that resource name. The loop breaks after its first pass, so
		/// one header at most is removed per call. CalculateDisplayMode runs whenever both lookups
		/// succeed, even if nothing was removed.
		/// </summary>
		private void RemoveClinicResource(SchedulingResourceAccess resourceAccess)
		{
			// Retrieve keys by time scale
			var scale = resourceAccess.Resource.TimeScale;

			IResourceType type;

			if (!resourceTypeDictionary.TryGetValue(scale, out type))
			{
				return;
			}

			ObservableCollection<IResourceType> collection;
			if (!resourceTypesDictionary.TryGetValue(scale, out collection))
			{
				return;
			}

			if (type != null)
			{
				var existingResources = type.Resources.Cast<IResource>().Where(res => res.ResourceName == resourceAccess.Resource.CombinedId).ToList();

				foreach (var res in existingResources)
				{
					type.Resources.Remove(res);
					collection[collection.IndexOf(type)] = type;
          MasterSlot.RemoveAll(slot => slot.Resources.Any(r => r.ResourceName == res.ResourceName));
          MasterSlot.RemoveAll(slot => slot.Resources.Any(r => r.ResourceName == res.ResourceName));
					break;
				}
			}

			CalculateDisplayMode();
		}

		#endregion

		/// <summary>
		/// Raises PropertyChanged on every set, even when the value is unchanged.
		/// </summary>
		public bool IsModalBusy
		{
			get
			{
				return isModalBusy;
			}

			set
			{
				isModalBusy = value;
				RaisePropertyChanged(() => IsModalBusy);
			}
		}

		/// <summary>
		/// The date range comes from State.GetDateRange, so it follows the current view.
		/// ObserveAppointmentProvider is subscribed again on every call.
		/// </summary>
		private void GetAppointments(string clinicId, bool forceRefresh = false, DateTime? lastRefreshed = null)
		{
			DateTime start, end;

			State.GetDateRange(out start, out end);

			AppointmentDataProvider.TrackAppointments(clinicId, start, end, forceRefresh, lastRefreshed);

		  AppointmentDataProvider.Subscribe(ObserveAppointmentProvider);
		}

		/// <summary>
		/// An empty list only clears IsBusy. Otherwise, existing entries whose AppointmentData is
		/// in the list are removed first, using the Appointment type's equality, so a reload
		/// replaces them instead of doubling them.
		/// </summary>
		private void ObserveAppointmentProvider(IList<Appointment> appointmentList)
		{
			if (appointmentList.Count > 0)
			{
				Appointments.RemoveAll(x => appointmentList.Contains(x.AppointmentData));

				Appointments.AddRange(ConvertAppointmentsForActiveResource(appointmentList));
				// FilteredAppointments is rebuilt from scratch by running ProcessAddStatus for
				// each selected status over the updated Appointments.
				FilteredAppointments.Clear();

				foreach (var status in State.SelectedStatuses)
				{
					ProcessAddStatus(status);
				}
			}

			// Cleared by the first callback, even when several clinics were requested and their
			// data may still be coming.
			if (IsBusy)
			{
				IsBusy = false;
			}
		}
	}
}
