/*
 * Handles the user actions and events of the resource schedule view: undoing cancellations,
 * opening appointment details, date navigation, filter collection changes, clinic configuration
 * reloads and replies to appointment changes. OnSavingAppointment handles every drag, resize and
 * drop from the schedule control. On every path it sets e.Cancel, so the control never commits a
 * change itself. Changes instead go through confirmation dialogs that send messages. In integrated
 * mode a DispatcherTimer fires every 30 seconds and asks for appointments changed since
 * lastAutoRefresh. The timer and that timestamp are shared between ToggleIntegratedMode and
 * TimerTick, and most methods read or write the shared State object.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Threading;
using AutoMapper;
using FluentDateTime;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Events;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Views;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Data;

namespace Brinotec.Modules.Scheduling.ViewModels
{        
    public partial class ResourceScheduleViewModel : ScheduleViewModelBase
    {
        #region Undo Cancel Appointment       
        /// <summary>
        /// Builds the undo message before asking the user, but changes local state only after
        /// confirmation. UpdateAppointmentStatus runs before the server replies, so the view shows
        /// the undo at once even if the message then fails.
        /// </summary>
        private void OnUndoCancelAppointment(object obj)
        {
            var selectedAppointment = obj as ScheduleViewAppointment;

            // A null or non-ScheduleViewAppointment parameter is ignored without feedback.
            if (selectedAppointment == null)
            {
                return;
            }

            // Patient, PurposeOfVisit and CancellationReason.Type are dereferenced directly, so a
            // null in any of them throws here, before any dialog is shown.
            var message = new UndoCancelAppointment
            {
                AppointmentDateTime = selectedAppointment.AppointmentData.AppointmentDateTime,
                PatientId = selectedAppointment.AppointmentData.Patient.ID,
                ClinicId = selectedAppointment.AppointmentData.ClinicId,
                LengthOfAppointment = selectedAppointment.AppointmentData.LengthOfAppt,
                OtherInfo = selectedAppointment.AppointmentData.Other,
                PurposeOfVisitId = selectedAppointment.AppointmentData.PurposeOfVisit.Id,
                CancellationType = selectedAppointment.AppointmentData.CancellationReason.Type.Id
            };

            Confirmation conf = new Confirmation { Content = "Are you sure you want to undo the cancellation?", Title = "Undo Cancel Appointment" };
            
            // The message is wrapped in a list because Execute takes a batch, and response index 0
            // then belongs to this single message.
            var requestMessages = new List<IMessage> { message };
            ConfirmationNotification.Raise(conf, c =>
            {
                if (!conf.Confirmed) return;
                    
                UpdateAppointmentStatus(selectedAppointment.AppointmentData.ID, AppointmentChangeAction.UndoCancel);

                MessageService.Execute(requestMessages.ToArray()).Subscribe(
                    res =>
                    {
                        // Only the first response is checked, which matches the single message
                        // sent; on success nothing further happens.
                        if (res[0].ResponseType != ResponseType.Success)
                        {
                            string strKey = res[0].ResponseCode;
                            // The server's ResponseCode is used as the resource key for the
                            // localized error text.
                            WorkspaceService.ShowError("Undo Cancel Appointment", SchedulingErrorStrings.ResourceManager.GetString(strKey));                            
                        }
                    });
            });
        }
        #endregion
                
        #region View Appointment Detail
        /// <summary>
        /// Returns true for any IAppointment, but OnViewAppointmentDetail acts only on
        /// ScheduleViewAppointment, so other IAppointment types enable the command and then do
        /// nothing.
        /// </summary>
        private static bool CanViewAppointmentDetail(object obj)
        {
            return obj != null && obj is IAppointment;
        }

        private void OnViewAppointmentDetail(object obj)
        {
            var selectedAppointment = obj as ScheduleViewAppointment;
            if (selectedAppointment != null)
            {
                SchedulingResourceAccess access;
                // The access object filled in here is what the permission check below is evaluated
                // against.
                GetParametersForAppointment(selectedAppointment, out access);

                // The detail view opens even when this is false; the flag is only passed to the
                // view.
                var isAllowed = ActionCatalog.CanExecute("CanModifyAppointments", access);

                PopupUseCaseService.OpenChildUseCase<AppointmentDetailView>("AppointmentDetailView",
                                                                              selectedAppointment,
                                                                              isAllowed);
            }
        }
        #endregion
        #region Saving Appointment And Drag Management
        /// <summary>
        /// Checks run in a fixed order: waiting-list drop, month view, status, then whether Start
        /// is unchanged (resize or move to another resource at the same time) or changed
        /// (reschedule to a new time). Each path ends with e.Cancel = true.
        /// </summary>
        private void OnSavingAppointment(AppointmentSavingEventArgs e)
        {
            var appointment = e.Appointment as ScheduleViewAppointment;
            if (appointment == null)
            {
                e.Cancel = true;
                return;
            }

            // An item dragged from a clinic waiting list is not an existing appointment, so it is
            // turned into a create request.
            if (appointment.ClinicWaitingList != null)
            {
                var scheduleAppointment = e.Appointment as ScheduleViewAppointment;
                e.Cancel = true;

                OnCreateAppointment(scheduleAppointment);
                return;
            }
            // Rescheduling by dragging is refused in month view.
            if (State.CurrentViewMode == ScheduleViewMode.Month)
            {
                ShowErrorConfirmation("Reschedule Error", SchedulingErrorStrings.MonthNotAllowed, appointment.ClinicWaitingList, appointment.AppointmentData.ID);
                e.Cancel = true;
                return;
            }

            // Only appointments in Scheduled status may be moved or resized.
            if (appointment.AppointmentData.BrinotecStatus != BrinotecStatus.Scheduled)
            {
                ShowErrorConfirmation("Reschedule Error", SchedulingErrorStrings.StatusIsNotScheduled, appointment.ClinicWaitingList, appointment.AppointmentData.ID);
                e.Cancel = true;
                return;
            }

            if (appointment.Start == appointment.AppointmentData.AppointmentDateTime)
            {
                if (!IsDragLegitimate(appointment.AppointmentData, appointment))
                {
                    e.Cancel = true;
                    return;
                }

                // A mismatch between End and stored start plus length means a resize. For example,
                // with a 9:00 start and LengthOfAppt 30, the stored end is 9:30; dragging the end
                // to 10:15 gives minutes = 75 below.
                if (appointment.End != appointment.AppointmentData.AppointmentDateTime.AddMinutes(appointment.AppointmentData.LengthOfAppt))
                {
                    // The clinic is found from the first resource's ResourceName matched against
                    // CombinedId; with no resource the resize is dropped.
                    var r = appointment.Resources.FirstOrDefault();

                    if (r == null)
                    {
                        e.Cancel = true;
                        return;
                    }

                    var clinId = r.ResourceName; 
                    var clinParams = State.Parameters.FirstOrDefault(x => x.CombinedId == clinId);

                    // Resizing is allowed only when the clinic has VariableAppointmentLength set
                    // to true; otherwise it is cancelled silently.
                    if ((clinParams == null) || (clinParams.ClinicParameters == null) || !clinParams.ClinicParameters.VariableAppointmentLength.HasValue || !clinParams.ClinicParameters.VariableAppointmentLength.Value)
                    {
                        e.Cancel = true;
                        return;
                    }

                    var newEnd = appointment.End;
                    var minutes = (int)(newEnd.Subtract(appointment.AppointmentData.AppointmentDateTime).TotalMinutes);

                    // Lengths over 240 minutes are refused with a message and nothing is sent. For
                    // example, 9:00 to 13:30 gives 270 and is rejected.
                    if (clinParams.ClinicParameters.VariableAppointmentLength.Value && minutes > 240)
                    {
                        var messageBody = string.Format(SchedulingErrorStrings.MaxAppointmentLengthExceeded, 240);
                        var messageHeader = string.Format(SchedulingErrorStrings.MaxAppointmentLengthExceededHeader, 240);
                        ShowErrorMessage(messageHeader, messageBody);                        
                    }
                    else if (!(clinParams.ClinicParameters.VariableAppointmentLength.Value) && (minutes > clinParams.ClinicParameters.LengthOfAppointment))
                    {
                        var messageBody = string.Format(SchedulingErrorStrings.MaxAppointmentLengthExceeded, clinParams.ClinicParameters.LengthOfAppointment);
                        var messageHeader = string.Format(SchedulingErrorStrings.MaxAppointmentLengthExceededHeader, clinParams.ClinicParameters.LengthOfAppointment);
                        ShowErrorMessage(messageHeader, messageBody);
                    }
                    else
                    {
                        // The start time stays the original one; only LengthOfAppointment carries
                        // the new value.
                        var editMessage = new EditAppointment
                        {
                            PatientId = appointment.AppointmentData.Patient.ID,
                            AppointmentId = appointment.AppointmentData.ID,
                            ClinicId = appointment.AppointmentData.ClinicId,
                            AppointmentDateTime = appointment.AppointmentData.AppointmentDateTime,
                            LengthOfAppointment = minutes
                        };

                        // The dialog shows the old length and the new one, for example 30 and 75.
                        Confirmation vm = new Confirmation { Title = "Change Length Of Appointment", Content = string.Format(ConfirmationStrings.ChangeLengthOfAppointment, appointment.AppointmentData.LengthOfAppt, minutes) };

                        ConfirmationNotification.Raise(vm, c =>
                        {
                            if (c.Confirmed)
                            {
                                ExecuteMessage(editMessage);
                            }
                        });
                    }

                    // Cancelled even when the user confirms, because the change reaches the server
                    // through ExecuteMessage rather than through the control.
                    e.Cancel = true;
                    return;
                }
                // Same start with the same end means the appointment was moved sideways to another
                // resource, so the target slot must be valid there.
                if (!IsNewTimeSlotValid(appointment.Start, appointment.End, appointment.Resources))
                {
                    ShowErrorConfirmation("Time Slot Is Not Valid", SchedulingErrorStrings.TimeSlotIsNotValid, appointment.ClinicWaitingList, appointment.AppointmentData.ID);
                    e.Cancel = true;
                    return;
                }

                // This detached copy carries only the new times and resources for the overbook
                // check; the original AppointmentData is passed alongside it.
                var newApp = new ScheduleViewAppointment
                {
                    Start = appointment.Start,
                    End = appointment.End
                };

                newApp.Resources.AddRange(appointment.Resources);
                var original = appointment.AppointmentData;

                // A null check result cancels the drop without a message.
                OverbookCheck allowed = BuildOverbookCheck(newApp, original);

                if (allowed == null)
                {
                    e.Cancel = true;
                    return;
                }

                // When no overbooking is needed, the move goes straight to the migrate
                // confirmation.
                if (!allowed.IsOverbookRequired())
                {
                    ShowMigrateConfirmation("Reschedule Appointment", ConfirmationStrings.MigrateAppointment, newApp, original, "3", false, allowed.Allowed);
                    e.Cancel = true;
                    return;
                }

                string message;

                // CanOverbook fills message on both outcomes: it is the overbook notice that
                // precedes the confirmation text, or the reason shown in the error.
                if (allowed.CanOverbook(out message, ScheduleAction.Migrate))
                {
                    ShowMigrateConfirmation("Reschedule Appointment Requires Overbook", message + Environment.NewLine + Environment.NewLine + ConfirmationStrings.MigrateAppointment, newApp, original, "3", true, allowed.Allowed);
                }
                else
                {
                    ShowErrorConfirmation("Scheduling Error", message, newApp.ClinicWaitingList, original.ID);
                }

                e.Cancel = true;
                return;
            }
            // Start changed, so this is a reschedule to a new time. It follows the same validity
            // and overbook steps as above, but ends in ShowSaveConfirmation with
            // ScheduleAction.Reschedule.
            if (!IsNewTimeSlotValid(appointment.Start, appointment.End, appointment.Resources))
            {
                ShowErrorConfirmation("Time Slot Is Not Valid", SchedulingErrorStrings.TimeSlotIsNotValid, appointment.ClinicWaitingList, appointment.AppointmentData.ID);
                e.Cancel = true;
                return;
            }

            var qq = new ScheduleViewAppointment { Start = appointment.Start, End = appointment.End };

            qq.Resources.AddRange(appointment.Resources);
            var additional = appointment.AppointmentData;
            
            OverbookCheck overbookCheck = BuildOverbookCheck(qq, additional);

            if (overbookCheck == null)
            {
                e.Cancel = true;
                return;
            }

            if (!overbookCheck.IsOverbookRequired())
            {
                ShowSaveConfirmation("Reschedule Appointment", ConfirmationStrings.ReScheduleAppointment, qq, additional, "3", false, overbookCheck.Allowed);
                e.Cancel = true;
                return;
            }

            string overbookMessage;

            if (overbookCheck.CanOverbook(out overbookMessage, ScheduleAction.Reschedule))
            {
                // Unlike the migrate path, only the overbook message is shown here, without the
                // standard confirmation text appended.
                ShowSaveConfirmation("Reschedule Appointment Requires Overbook", overbookMessage, qq, additional, "3", true, overbookCheck.Allowed);
            }
            else
            {
                ShowErrorConfirmation("Scheduling Error", overbookMessage, qq.ClinicWaitingList, additional.ID);
            }

            e.Cancel = true;
        }        
        #endregion

        #region Go To Today
        /// <summary>
        /// Today, Next and Previous are all disabled in month view.
        /// </summary>
        private bool CanExecuteGoToToday()
        {
            return State.CurrentViewMode != ScheduleViewMode.Month;
        }

        private void OnGoToTodayCommand()
        {
            // Setting both SelectedDate and CalendarDisplayDate keeps the schedule and the
            // calendar showing the same day.
            var d = DateTime.Today;

            State.SelectedDate = d;
            State.CalendarDisplayDate = d;
        }
        #endregion

        #region Next Date
        private bool CanExecuteNextDate(object parameter)
        {
            return State.CurrentViewMode != ScheduleViewMode.Month;
        }

        private void OnNextDateCommand(object parameter)
        {
            // Only the Days part of the interval moves the date; for example, Days = 7 moves one
            // week forward. The cast throws if the parameter is not a DateTimeInterval.
            var newDt = State.SelectedDate.AddDays(((DateTimeInterval)parameter).Days);

            State.SelectedDate = newDt;
            State.CalendarDisplayDate = newDt;
        }
        #endregion

        #region Previous Date
        private bool CanExecutePreviousDate(object parameter)
        {
            return State.CurrentViewMode != ScheduleViewMode.Month;
        }

        private void OnPreviousDateCommand(object parameter)
        {
            // Mirrors OnNextDateCommand with the day count negated.
            var newDt = State.SelectedDate.AddDays(-((DateTimeInterval)parameter).Days);

            State.SelectedDate = newDt;
            State.CalendarDisplayDate = newDt;
        }
        #endregion      

        #region Must Load In Advance

        /// <summary>
        /// True only for clinics whose parameters are already loaded in State.Parameters, so it can
        /// screen out configuration events for other clinics.
        /// </summary>
        public bool ClinicLoadedPredicate(ClinicConfigurationChangedEvent changedEvent)
        {
            return State.Parameters.Any(x => x.ClinicParameters.ID == changedEvent.ClinicId);
        }
        #endregion

        #region Integrated Mode
        [Import]
        public ISignalService SignalService { get; set; }

        #region Locked View Management
        /// <summary>
        /// Any lock-view release triggers a full forced reload of the appointments.
        /// </summary>
        public void OnLockViewDisabledEvent(LockViewDisabledEvent args)
        {
            ForceRefreshAppointmentsViewCommand.Execute(null);
        }

        #endregion
        #region Signal Connection Management
        public void OnSignalConnectionStateChangedEvent(SignalConnectionStateChangedEvent args)
        {
            // Reloads only on the Reconnecting to Reconnected transition, so appointments are
            // fetched again after a dropped connection recovers.
            if (args.Current == SignalConnectionState.Reconnected && args.Previous == SignalConnectionState.Reconnecting)
            {
                ForceRefreshAppointmentsViewCommand.Execute(null);
            }
        }

        public void OnUserSettingsChanged(UserSettingsChangedEvent args)
        {
            ToggleIntegratedMode(args.RunInIntegratedMode);
        }

        /// <summary>
        /// A null value leaves the mode unchanged. The first enable creates and starts the timer,
        /// later enables restart it, and disable stops it if it exists. Enabling resets
        /// lastAutoRefresh, so the first tick asks only for changes made after that point.
        /// </summary>
        private void ToggleIntegratedMode(bool? toggledOn)
        {
            if (toggledOn == null)
            {
                return;
            }

            if ((timer == null) && toggledOn.Value)
            {
                lastAutoRefresh = DateTime.Now;

                timer = new DispatcherTimer();
                timer.Interval = 30.Seconds();
                timer.Tick += TimerTick;
                timer.Start();
                return;
            }

            if (toggledOn.Value)
            {
                lastAutoRefresh = DateTime.Now;
                timer.Start();
                return;
            }

            if (timer == null)
            {
                return;
            }

            timer.Stop();
        }

        /// <summary>
        /// The timer is stopped while requests are issued and started again at the end, so ticks
        /// cannot pile up during the loop.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            timer.Stop();
            
            // In day and week views every selected clinic is refreshed; in month view only
            // SelectedClinicForMonth is refreshed, and nothing happens if it is null.
            if ((State.SelectedClinics.Count != 0) && (State.CurrentViewMode != ScheduleViewMode.Month))
            {
                foreach (var clinic in State.SelectedClinics)
                {
                    // for refreshing just appointments that were modified since the last time we asked
                    var hospId = clinic.Resource.HospitalLocation.ID;
                    GetAppointments(hospId, false, lastAutoRefresh);
                }
            }
            else if ((State.CurrentViewMode == ScheduleViewMode.Month) && (State.SelectedClinicForMonth != null))
            {
                // for refreshing just appointments that were modified since the last time we asked
                var hospId = State.SelectedClinicForMonth.Resource.HospitalLocation.ID;
                GetAppointments(hospId, false, lastAutoRefresh);
            }
            // The next tick's change window starts from this moment.
            lastAutoRefresh = DateTime.Now;

            timer.Start();
        }
        #endregion
        #endregion

        public override bool TrackPageView()
        {
            return true;
        }

        #region Refresh Clinic Configuration
        /// <summary>
        /// Removing the cached parameters for the clinic and calling LoadUserResources makes the
        /// clinic's configuration load again.
        /// </summary>
        public void OnRefreshClinicConfiguration(ClinicConfigurationChangedEvent args)
        {
            var clinicId = args.ClinicId;
            State.Parameters.Remove(State.Parameters.FirstOrDefault(x => x.ClinicParameters.ID == clinicId));

            State.LoadUserResources();
        }
        #endregion
        #region Filtering
        /// <summary>
        /// Only the first item of NewItems or OldItems is processed; Reset, Replace and Move
        /// actions are ignored.
        /// </summary>
        private void SelectedStatusesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                ProcessAddStatus(e.NewItems[0] as Category);
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                ProcessRemoveStatus(e.OldItems[0] as Category);
            }
        }

        /// <summary>
        /// As with statuses, only the first added or removed clinic is handled, and other actions
        /// are ignored.
        /// </summary>
        private void SelectedClinicsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                ProcessAddClinicView(e.NewItems[0] as SchedulingResourceAccess);
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                ProcessRemoveClinicView(e.OldItems[0] as SchedulingResourceAccess);
            }
        }
        #endregion

        #region Change Display Command

        public void ExecuteChangeDisplayModeCommand()
        {
            CalculateDisplayMode();
        }
        #endregion
        #region Appointment Changed Event
        /// <summary>
        /// A failed change restores the appointment in the filtered view, while a success applies
        /// the action's status to each appointment listed in the event.
        /// </summary>
        public void OnAppointmentsChangedEvent(AppointmentsChangedEvent args)
        {
            if (args.Status == AppointmentChangeStatus.Failed)
                args.Appointments.ForEach(x=>UpdateFilteredCollection(x.AppointmentId));

            if (args.Status == AppointmentChangeStatus.Succeeded)
                args.Appointments.ForEach(x => UpdateAppointmentStatus(x.AppointmentId, args.Action));
        }

        /// <summary>
        /// An appointment is re-added only if it still exists in Appointments, is not already
        /// filtered, and its Category is among the selected statuses. If its category is
        /// deselected, it stays hidden.
        /// </summary>
        private void UpdateFilteredCollection(string appointmentId)
        {
            var t = Appointments.FirstOrDefault(x => x.AppointmentData.ID == appointmentId);

            if (FilteredAppointments.FirstOrDefault(x => x.AppointmentData.ID == appointmentId) != null)
                return;
            if (t == null)
                return;
            if (State.SelectedStatuses.Any(x => x == t.Category))
                FilteredAppointments.Add(t);
        }
        #endregion        
    }
}
